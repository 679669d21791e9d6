/*
 * Declares a generic read and save of one value of type T.
 */
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface IMappingRepository<T>
    {
        T Read();
        void Save(T map);
    }
}

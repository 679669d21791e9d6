using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    /// <summary>
    ///  Provides a single method to map parameters of the given elements
    /// </summary>
    public interface IParameterMapper
    {
        /// <summary>
        /// Returns import payloads built from the project mapping for the given element ids.
        /// </summary>
        ImportDto[] Map(ProjectMappingDto map, string[] guids);
    }
}

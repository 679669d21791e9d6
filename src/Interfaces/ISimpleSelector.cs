/*
 * Declares reading the selection, synchronously or as a task, and selecting by guids.
 */
using System.Threading.Tasks;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface ISimpleSelector
    {
        Task<string[]> GetSelectedAsync();

        string[] GetSelected();

        Task Select(string[] guids);
    }
}

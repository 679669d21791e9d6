/*
 * Declares a read-only parameter description: data type, units, name and id.
 */
namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface ISyncParameter
    {
        string DataType { get; }
        string Units { get; }
        string Name { get; }
        string Id{ get; }

    }
}

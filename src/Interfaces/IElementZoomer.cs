/*
 * Declares focusing on the current selection or on listed element ids.
 */
namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface IElementZoomer
    {
        void FocusCurrentSelection();
        void FocusElements(string[] elementIds);
    }
}

namespace Tallenex.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// A named category together with the parameters it carries.
    /// </summary>
    public interface ISyncCategory
    {
        // the name property
        string Name { get; }

        // the parameters of the category
        ISyncParameter[] Parameters { get; }
    }
}

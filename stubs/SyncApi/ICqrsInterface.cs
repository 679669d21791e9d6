// Stand-in for ICqrsInterface of Tallenex.InfiniBim.SyncApi: the queries and commands of the
// InfiniBIM project server.
using System.Threading.Tasks;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;

namespace Tallenex.InfiniBim.SyncApi
{
    public interface ICqrsInterface
    {
        ImportDto Query(QueryDto query);
        T Query<T>(QueryDto query);

        /// <summary>
        /// Returns the server's reply as text.
        /// </summary>
        string Import(ImportDto import);
        T Import<T>(ImportDto import);
        Task<string> ImportAsync(ImportDto import);
        Task<T> ImportAsync<T>(ImportDto import);
        UploadedFileDto UploadFile(string path);
    }
}

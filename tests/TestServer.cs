/*
 * Writes anonymous objects as JSON to temp files, and a file's path serves as a server's api
 * address. From these files it returns a logged-in LoginViewModel or its api. Api puts a project's
 * data under Projects.p, with one model "p", the project id every test queries. Element builds an
 * element with a product id param and a name param, under the keys the tests query.
 */
using System.IO;
using Newtonsoft.Json;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniSync.Core.Models;

namespace Tallenex.InfiniSync.Core.Tests
{
    /// <summary>
    /// Writes the server stand-in's data to a temp file and logs in to it as the plug-in does.
    /// </summary>
    internal static class TestServer
    {
        public static string Write(object data)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, JsonConvert.SerializeObject(data));
            return file;
        }

        public static LoginViewModel Login(object data)
        {
            // The api address is the path of the data file and the token is empty; selecting the
            // server is what triggers the login.
            var server = new ServerDTO { name = "test", api = Write(data), token = "" };
            var login = new LoginViewModel(new[] { server });
            login.SelectedServer = server;
            return login;
        }

        public static ICqrsInterface Api(object project) =>
            Login(new { Models = new[] { new { Id = "p", Name = "P" } }, Projects = new { p = project } }).GetApi();

        public static object Element(string id, string productId, string name) => new
        {
            UniqueId = id,
            Params = new[]
            {
                new { Key = "IDP_Product_ID", Value = productId },
                new { Key = "IDN_Product_Name", Value = name }
            }
        };
    }
}

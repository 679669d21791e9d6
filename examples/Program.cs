// The calling plug-in's part, done with the stand-ins in stubs/: log in to the server, fill a
// SyncState, then print the project's classification tree and the systems tree of its first
// system type.
// Usage: Example <server data file> <classifier catalogue file>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Systems;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Example
{
    internal static class Program
    {
        /// <summary>
        /// Expects two arguments, the server data file and the classifier catalogue file; with
        /// fewer, reading args throws IndexOutOfRangeException before anything is printed.
        /// </summary>
        private static void Main(string[] args)
        {
            // Path.GetFullPath resolves the data file against the current directory at this point;
            // the token is left empty.
            var server = new ServerDTO { name = "Stand-in server", api = Path.GetFullPath(args[0]), app = "http://localhost/", token = "" };
            var login = new LoginViewModel(new[] { server });
            login.SelectedServer = server;
            // The first model the login lists becomes the project; First throws
            // InvalidOperationException when there is none.
            login.SelectedModel = login.Models.First();

            var api = login.GetApi();
            // The model id is the project key passed to every query below.
            var project = login.SelectedModel.Id;
            // Both queries run here, before anything is printed: each classification table is
            // mapped to a ClassifierTableModel whose Classes NestFlatClasses builds from the
            // table's id and its flat class list.
            var state = new SyncState
            {
                SyncApi = api,
                Project = login.SelectedModel,
                CurrentServer = server,
                IsConnected = true,
                Platform = AppPlatform.Navisworks,
                ClassifierApi = new InfiniBim.ClassifierAPI.Api(Path.GetFullPath(args[1])),
                Classifiers = new ObservableCollection<ClassifierTableModel>(api
                    .Query<List<ClassificationTablesDto>>(QueryFactory.GetClassificationSystems(project))
                    .Select(x => new ClassifierTableModel
                    {
                        ID = x.CassifierID,
                        TableName = x.TableName,
                        SystemId = x.SystemId,
                        TableId = x.TableId,
                        SystemName = x.SystemName,
                        Classes = x.CassifierID.NestFlatClasses(x.Classes)
                    })),
                SystemTypes = new ObservableCollection<SystemTypeDto>(api.Query(QueryFactory.GetSystemTypes(project)).SystemTypes)
            };

            Console.WriteLine($"Project {state.Project.Name} on {server.name}");
            foreach (var table in state.Classifiers)
            {
                Console.WriteLine($"Classification table {table.SystemName} / {table.TableName}");
                // Depth 1 indents the classes two spaces below their table's heading.
                PrintClasses(table.Classes, 1);
            }

            var systems = new SystemsViewModel(state, null, null);
            // The first system type is chosen; First throws when the project has none.
            systems.SelectedSystemType = state.SystemTypes.First();
            Console.WriteLine($"Systems of type {systems.SelectedSystemType.Name}");
            // Prints the view model's SystemModels one level below the heading.
            PrintSystems(systems.SystemModels, 1);
        }

        /// <summary>
        /// Walks the tree depth first, printing each class before its sub-classes and indenting
        /// depth * 2 spaces, so top classes get 2 spaces and their children 4.
        /// </summary>
        private static void PrintClasses(IEnumerable<ClassModel> classes, int depth)
        {
            foreach (var model in classes)
            {
                Console.WriteLine($"{new string(' ', depth * 2)}[{model.Dto.Code}] {model.Dto.Name} ({model.ElementCount})");
                PrintClasses(model.SubModels, depth + 1);
            }
        }

        /// <summary>
        /// Prints the system tree the same way, by product id and name, each level two spaces
        /// deeper than its parent.
        /// </summary>
        private static void PrintSystems(IEnumerable<SysElementModel> systems, int depth)
        {
            foreach (var system in systems)
            {
                Console.WriteLine($"{new string(' ', depth * 2)}{system.ProductID} {system.ProductName}");
                PrintSystems(system.SubElements, depth + 1);
            }
        }
    }
}

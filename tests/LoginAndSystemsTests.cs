/*
 * Runs the login, systems and attachment view models against the file-backed server made by
 * TestServer. Each test gives the project data as an anonymous object and then reads the effects
 * back through the same ICqrsInterface. The systems tests pick a system type to load the tree,
 * then drive the view model's commands through Run, which calls each command's stored action
 * directly. The remaining tests cover the product id comparer, the recursive counts of
 * SysElementModel and the dialogs for new systems and attachments.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Systems;
using Tallenex.InfiniSync.Core.Utils;
using Xunit;

namespace Tallenex.InfiniSync.Core.Tests
{
    public class LoginAndSystemsTests
    {
        [Fact]
        public void ChoosingAServerListsItsModels()
        {
            // Once a server is selected, its file's Models list is expected to appear in file
            // order.
            var login = TestServer.Login(new { Models = new[] { new { Id = "a", Name = "Site A" }, new { Id = "b", Name = "Site B" } } });

            Assert.Equal(new[] { "Site A", "Site B" }, login.Models.Select(x => x.Name));
        }

        [Fact]
        public void ChoosingASystemTypeLoadsItsSystemsAsATreeOrderedByProductId()
        {
            // Only b has children here (c and d), so a and b are the roots. The roots are expected
            // to sort by product id with number runs compared as numbers: S2 comes before S10, and
            // under Supply S2-9 comes before S2-10. A child's Parent is expected to be the very
            // object it is listed under.
            var api = TestServer.Api(new
            {
                Elements = new[]
                {
                    TestServer.Element("a", "S10", "Extract"), TestServer.Element("b", "S2", "Supply"),
                    TestServer.Element("c", "S2-10", "Branch 10"), TestServer.Element("d", "S2-9", "Branch 9")
                },
                Systems = new[] { "a", "b", "c", "d" },
                Relations = new[]
                {
                    new { SystemType = "t", ParentId = "b", ChildId = "c" },
                    new { SystemType = "t", ParentId = "b", ChildId = "d" }
                }
            });
            // SyncState supplies the api and the project id "p" that the view model queries with;
            // the other two constructor arguments are null here.
            var state = new SyncState { SyncApi = api, Project = new ModelDto { Id = "p" } };
            var systems = new SystemsViewModel(state, null, null);

            // Setting SelectedSystemType alone is expected to load SystemModels; no separate load
            // call is made.
            systems.SelectedSystemType = new SystemTypeDto { Id = "t" };

            Assert.Equal(new[] { "S2", "S10" }, systems.SystemModels.Select(x => x.ProductID));
            var supply = systems.SystemModels[0];
            Assert.Equal(new[] { "S2-9", "S2-10" }, supply.SubElements.Select(x => x.ProductID));
            Assert.Same(supply, supply.SubElements[0].Parent);
        }

        // GenericCommand.Execute shows a failure in a WPF message box, which does not load here: the
        // command's own action is run.
        private static void Run(GenericCommand command) =>
            ((System.Action<object>)typeof(GenericCommand).GetField("_execute", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command))(null);

        [Fact]
        public void ASystemPastedUnderAnotherIsRemovedFromItsNewParent()
        {
            // c starts under a. The test moves c under b, then removes it from b, checking both
            // the view and the server.
            var api = TestServer.Api(new
            {
                Elements = new[] { TestServer.Element("a", "S1", "Supply"), TestServer.Element("b", "S2", "Extract"), TestServer.Element("c", "S3", "Branch") },
                Systems = new[] { "a", "b", "c" },
                Relations = new[] { new { SystemType = "t", ParentId = "a", ChildId = "c" } }
            });
            var systems = new SystemsViewModel(new SyncState { SyncApi = api, Project = new ModelDto { Id = "p" } }, null, null);
            systems.SelectedSystemType = new SystemTypeDto { Id = "t" };
            var branch = systems.SystemModels[0].SubElements[0];
            var extract = systems.SystemModels[1];

            // The order matters: MoveSystem takes the systems selected when it runs, and
            // PasteSystem puts them under the system selected at the time of the paste.
            systems.SelectedSystems = new[] { branch };
            Run(systems.MoveSystem);
            systems.SelectedSystems = new[] { extract };
            Run(systems.PasteSystem);
            Assert.Same(extract, branch.Parent);

            systems.SelectedSystems = new[] { branch };
            // After the removal, extract is expected to have no children in the view. The query
            // for type t is expected to list a, b and c; the ids are sorted first, so the server's
            // order does not matter.
            Run(systems.RemoveFromSystem);

            Assert.Empty(extract.SubElements);
            var roots = api.Query(QueryFactory.GetSystems("p", "t")).Systems;
            Assert.Equal(new[] { "a", "b", "c" }, roots.Select(x => x.Id).OrderBy(x => x));
        }

        [Theory]
        [InlineData("S02", "S10")]
        [InlineData("A10", "B2")]
        [InlineData("S1", "S1a")]
        [InlineData(null, "S1")]
        public void ProductIdsCompareRunByRun(string lower, string higher)
        {
            // S02 sorts below S10 because 2 is less than 10 as a number, and A10 sorts below B2
            // because the letter run decides first. S1 sorts below S1a because it is a prefix of
            // it, and null sorts below any text. Each pair is checked in both orders.
            var comparer = new AlphanumComparatorFast();

            Assert.True(comparer.Compare(lower, higher) < 0);
            Assert.True(comparer.Compare(higher, lower) > 0);
        }

        [Fact]
        public void ASystemCountsAndListsItsWholeTreeChildrenFirst()
        {
            // The constructor argument sets Parent. The handler is attached before the grandchild
            // g is added, so the announcement on root has to come from a change two levels down.
            var root = new SysElementModel { Id = "r" };
            var child = new SysElementModel(root) { Id = "c" };
            root.SubElements.Add(child);
            root.SubElements.Add(new SysElementModel(root) { Id = "d" });
            var announced = new System.Collections.Generic.List<string>();
            root.PropertyChanged += (sender, args) => announced.Add(args.PropertyName);

            child.SubElements.Add(new SysElementModel(child) { Id = "g" });

            // AllElements is expected children first and to end with the root itself. That is why
            // RecursiveElementCount is 4 while ElementCount counts only the 2 direct children.
            Assert.Equal(new[] { "g", "c", "d", "r" }, root.AllElements);
            Assert.Equal(4, root.RecursiveElementCount);
            Assert.Equal(2, root.ElementCount);
            Assert.Contains(nameof(SysElementModel.RecursiveElementCount), announced);
        }

        [Fact]
        public void ANewSystemsDialogListsTheClassesOfTheChosenTable()
        {
            var parent = new SysElementModel { Id = "p" };
            var table = new ClassifierTableModel
            {
                ID = "t",
                Classes = "t".NestFlatClasses(new[]
                {
                    new FlatClassDto { Id = "1", ParentId = "0", Code = "Ss_65" },
                    new FlatClassDto { Id = "2", ParentId = "1", Code = "Ss_65_40" },
                    new FlatClassDto { Id = "3", ParentId = "0", Code = "Ss_25" }
                })
            };
            // The first table is empty. Selecting the second is expected to fill Classes with its
            // bottom classes only: Ss_65 is left out because it has a child. The new SysElement is
            // expected to take the given parent.
            var dialog = new MetaSystemViewModel(new[] { new ClassifierTableModel(), table }, parent);

            dialog.SelectedTable = table;

            Assert.Equal(new[] { "Ss_65_40", "Ss_25" }, dialog.Classes.Select(x => x.Dto.Code));
            Assert.Same(parent, dialog.SysElement.Parent);
        }

        [Fact]
        public void TheAttachmentDialogOffersTheAttachmentDefinitionsAndTheUploadSetsTheFilesUrl()
        {
            var api = TestServer.Api(new
            {
                Definitions = new[]
                {
                    new { Key = "IDA_Datasheet", Name = "Datasheet", Code = "IDA", DataType = "attachment" },
                    new { Key = "IDN_Product_Name", Name = "Product Name", Code = "IDN", DataType = "text" }
                },
                Elements = new[] { TestServer.Element("a", "S1", "Pump") }
            });

            // Only definitions with DataType "attachment" are expected in AttachmentParams, so the
            // text definition IDN is not offered. The third argument is null.
            var dialog = new AttachDocumenetViewModel(api, "p", null);

            var offered = Assert.Single(dialog.AttachmentParams);
            Assert.Equal(("IDA_Datasheet", "Datasheet", "IDA"), (offered.Key, offered.Name, offered.Code));

            // Upload shows a message box, which needs WPF: its import is sent here as it builds it.
            var url = api.UploadFile(Path.GetTempFileName()).url;
            api.Import(new ImportDto
            {
                Project = "p",
                Elements = new[] { "a", "b" }.Select(x => new SyncElementDto
                {
                    UniqueId = x,
                    Params = new[] { new ParamDto { Name = offered.Name, Key = offered.Key, FullCode = offered.Code, Value = url } }
                }).ToArray()
            });

            // The keys limit the params each element returns to these two.
            var elements = api.Query(QueryFactory.GetElementsById("p", new[] { "a", "b" }, new[] { "IDA_Datasheet", "IDN_Product_Name" })).Elements;
            // b is not in the project data, yet both elements are expected back with the url. The
            // import is therefore expected to add an element it does not find.
            Assert.Equal(new[] { url, url }, elements.Select(x => x["IDA_Datasheet"].Value));
            // The import sent only the attachment param, yet the product name of a is expected to
            // stay "Pump". An import is therefore expected to merge params into an element rather
            // than replace them.
            Assert.Equal("Pump", elements[0]["IDN_Product_Name"].Value);
        }
    }
}

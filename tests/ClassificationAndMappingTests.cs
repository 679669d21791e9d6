/*
 * Checks, with no server, how flat class lists nest into trees, how a leaf class reports changes,
 * how parameter mapping rows are built and restored, and how the two file repositories store a
 * project mapping. The private Parameter and Category types give MappingModel just enough of
 * ISyncParameter and ISyncCategory for it to pick a category and parameter by name. Each
 * repository test writes under a new random name in the system temp path, so no file from an
 * earlier run is read back.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;
using Xunit;

namespace Tallenex.InfiniSync.Core.Tests
{
    public class ClassificationAndMappingTests
    {
        /// <summary>
        /// Id returns Name, so a parameter is known by its name alone; DataType and Units are fixed
        /// values.
        /// </summary>
        private class Parameter : ISyncParameter
        {
            public string DataType => "text";
            public string Units => "";
            public string Name { get; set; }
            public string Id => Name;
        }

        private class Category : ISyncCategory
        {
            /// <summary>
            /// Each name in parameters becomes a Parameter in the same order, so Parameters[1] in a
            /// test is the second name given.
            /// </summary>
            public Category(string name, params string[] parameters)
            {
                Name = name;
                Parameters = parameters.Select(x => (ISyncParameter)new Parameter { Name = x }).ToArray();
            }

            public string Name { get; }
            public ISyncParameter[] Parameters { get; }
        }

        [Fact]
        public void ClassesWithIdsNestByParentIdAndParentsSumTheirLeavesElements()
        {
            // Nesting by id is expected to follow ParentId: "1" and "4" point at "0", which no
            // class has as its Id, so they are the roots in input order. Ss_65 holds no elements
            // itself, yet its count of 3 is the 2 of Ss_65_40 plus the 1 of Ss_65_45, and
            // AllElements lists them leaf by leaf. The receiver "t" is expected to reach the sub
            // classes as TableId.
            var tree = "t".NestFlatClasses(new[]
            {
                new FlatClassDto { Id = "1", ParentId = "0", Code = "Ss_65" },
                new FlatClassDto { Id = "2", ParentId = "1", Code = "Ss_65_40", ElementIds = { "a", "b" } },
                new FlatClassDto { Id = "3", ParentId = "1", Code = "Ss_65_45", ElementIds = { "c" } },
                new FlatClassDto { Id = "4", ParentId = "0", Code = "Ss_25" }
            });

            Assert.Equal(new[] { "Ss_65", "Ss_25" }, tree.Select(x => x.Dto.Code));
            Assert.Equal(new[] { "Ss_65_40", "Ss_65_45" }, tree[0].SubModels.Select(x => x.Dto.Code));
            Assert.Equal(3, tree[0].ElementCount);
            Assert.Equal(new[] { "a", "b", "c" }, tree[0].AllElements);
            Assert.Equal("t", tree[0].SubModels[0].TableId);
            // BottomClasses is expected to list only classes with no children, in tree order: the
            // two children of Ss_65 and then Ss_25.
            Assert.Equal(new[] { "Ss_65_40", "Ss_65_45", "Ss_25" },
                new ClassifierTableModel { Classes = tree }.BottomClasses.Select(x => x.Dto.Code));
        }

        [Fact]
        public void ClassesWithoutIdsNestByCodePrefix()
        {
            // Without ids, nesting is expected to go by code prefix. "AB" and "AC" start with "A",
            // so both go under it, although "AC" comes after "B" in the input. "B" gets no
            // children and so counts as a bottom class.
            var tree = "t".NestFlatClasses(new[]
            {
                new FlatClassDto { Code = "A" }, new FlatClassDto { Code = "AB", ElementIds = { "x" } },
                new FlatClassDto { Code = "B" }, new FlatClassDto { Code = "AC", ElementIds = { "y" } }
            });

            Assert.Equal(new[] { "A", "B" }, tree.Select(x => x.Dto.Code));
            Assert.Equal(new[] { "AB", "AC" }, tree[0].SubModels.Select(x => x.Dto.Code));
            Assert.Equal(2, tree[0].ElementCount);
            Assert.True(tree[1].IsBottom);
        }

        [Fact]
        public void ALeafAnnouncesItsCountWhenAnElementIsAddedToItsFirstCollection()
        {
            // A ClassModel with an empty sub class array is a leaf. Adding to ElementGuids is
            // expected to raise PropertyChanged for ElementCount, so a bound count updates.
            var leaf = new ClassModel(1, "t", new ClassModel[0]);
            var announced = new List<string>();
            leaf.PropertyChanged += (sender, args) => announced.Add(args.PropertyName);

            leaf.ElementGuids.Add("a");

            Assert.Contains(nameof(ClassModel.ElementCount), announced);
        }

        [Fact]
        public void UpdateClassMappingReplacesOneClassWithItsRowsThatHaveAParameter()
        {
            var element = new Category("Element", "Width", "Height");
            var table = new ClassifierTableModel { TableId = 10, SystemId = 1, TableName = "Ss", SystemName = "Uniclass" };
            var walls = new ClassModel(1, "t", new ClassModel[0]) { Dto = new FlatClassDto { Code = "Ss_25", Name = "Walls" } };
            var map = new ProjectMappingDto { Platform = "Revit", SystemTableMapping = new List<SystemTableMappingDto>() };
            var mapped = new MappingModel(new DefinitionDto { Key = "IDW", Name = "Width" }, new[] { element }) { SelectedCategory = element };
            mapped.SelectedParameter = mapped.Parameters.First();
            var unmapped = new MappingModel(new DefinitionDto { Key = "IDH", Name = "Height" }, new[] { element });

            // The first call passes only a row with no selected parameter; the second passes both
            // rows. A single table entry and a single class entry afterwards show that a second
            // call for the same table and class replaces the entry rather than appending one. Rows
            // without a parameter are left out, which leaves just Element/Width/IDW.
            map.UpdateClassMapping(new[] { unmapped }, table, walls);
            map.UpdateClassMapping(new[] { mapped, unmapped }, table, walls);

            var tableMap = Assert.Single(map.SystemTableMapping);
            // The table and system ids go in as the ints 10 and 1 and are expected back as the
            // text "10" and "1".
            Assert.Equal(("10", "1", "Uniclass", "Ss"), (tableMap.SystemTableId, tableMap.SystemId, tableMap.SystemName, tableMap.SystemTableName));
            var classMap = Assert.Single(tableMap.ClassMappings);
            Assert.Equal(("Ss_25", "Walls"), (classMap.ClassCode, classMap.ClassName));
            var row = Assert.Single(classMap.ParameterMapping);
            Assert.Equal(("Element", "Width", "IDW"), (row.CategoryName, row.PropertyName, row.Key));
        }

        [Fact]
        public void AMappingRowIsRestoredByCategoryAndParameterName()
        {
            var categories = new[] { new Category("Type", "Height"), new Category("Element", "Width", "Height") };
            var definition = new DefinitionDto { Key = "IDH", Name = "Height" };

            // A saved row is expected to be matched by category name and then parameter name.
            // "Element" with "Height" finds the second parameter of the second category, not the
            // "Height" of "Type". "Depth" matches nothing, so that model is invalid and ToDto
            // gives null.
            var restored = new MappingModel(definition, categories, new ParameterMappingDto { CategoryName = "Element", PropertyName = "Height" });
            var lost = new MappingModel(definition, categories, new ParameterMappingDto { CategoryName = "Element", PropertyName = "Depth" });

            Assert.True(restored.Valid);
            Assert.Same(categories[1].Parameters[1], restored.SelectedParameter);
            Assert.False(lost.Valid);
            Assert.Null(lost.ToDto());
        }

        [Fact]
        public void TheRollingRepoKeepsEarlierContentsAsNumberedBackupsUpToItsKeepCount()
        {
            // A new folder with a random name means the backup numbering starts from an empty
            // directory.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var serializer = new NewtonsoftJsonSerializer();
            var repo = new MappingRollingVersionFileRepo<ProjectMappingDto>(Path.Combine(folder, "map.json"), serializer, 2);

            // A second repository in the same folder checks that the backups of map2.json are
            // neither counted nor rotated with those of map.json.
            var other = new MappingRollingVersionFileRepo<ProjectMappingDto>(Path.Combine(folder, "map2.json"), serializer, 2);
            other.Save(new ProjectMappingDto { Platform = "w1" });
            other.Save(new ProjectMappingDto { Platform = "w2" });

            // Reading before any save is expected to throw DataException, since map.json does not
            // exist yet.
            Assert.Throws<DataException>(() => repo.Read());
            // The expected file names show one numbered backup per save, numbered by the save
            // count, with only the newest 2 kept. After the saves v1 to v4 the folder holds
            // map.003 and map.004, and map.004 holds v3, the content the fourth save replaced.
            for (var i = 1; i <= 4; i++)
                repo.Save(new ProjectMappingDto { Platform = "v" + i });

            Assert.Equal("v4", repo.Read().Platform);
            Assert.Equal(new[] { "map.003.json", "map.004.json", "map.json", "map2.001.json", "map2.002.json", "map2.json" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x));
            Assert.Equal("v3", serializer.Deserialize<ProjectMappingDto>(File.ReadAllText(Path.Combine(folder, "map.004.json"))).Platform);
        }

        [Fact]
        public void TheSingleFileRepoReadsBackWhatItSaved()
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // A fresh repository does the read, so the value has to come back through the file
            // rather than from the instance that saved it.
            new MappingFileRepo<ProjectMappingDto>(file, "p", new NewtonsoftJsonSerializer())
                .Save(new ProjectMappingDto { Platform = "Navisworks", SystemTableMapping = new List<SystemTableMappingDto>() });

            var read = new MappingFileRepo<ProjectMappingDto>(file, "p", new NewtonsoftJsonSerializer()).Read();

            Assert.Equal("Navisworks", read.Platform);
        }
    }
}

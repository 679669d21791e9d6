// Stand-in for Tallenex.InfiniBim.ClassifierAPI, the maker's client of the classification
// catalogue service, which can't be had: this Api reads the catalogue from a JSON file named in its
// constructor ({"Systems":[{"Id","Title","Tables":[{"Id","Title","Classes":[ClassDto]}]}]}).
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Tallenex.InfiniBim.ClassifierAPI.DTO;

namespace Tallenex.InfiniBim.ClassifierAPI
{
    public class Api
    {
        readonly string _catalogueFile;

        public Api(string catalogueFile)
        {
            _catalogueFile = catalogueFile;
        }

        /// <summary>
        /// The classification systems whose title holds filter; null gives all.
        /// </summary>
        public ClassifierDto[] GetClassifiers(string filter) =>
            Read().Systems.Where(x => filter == null || x.Title.Contains(filter))
                .Select(x => new ClassifierDto { Id = x.Id, Title = x.Title }).ToArray();

        public TableDto[] GetTables(ClassifierDto classifier) =>
            Read().Systems.Where(x => x.Id == classifier.Id).SelectMany(x => x.Tables)
                .Select(x => new TableDto { Id = x.Id, Title = x.Title }).ToArray();

        public ClassDto[] GetClasses(TableDto table) =>
            Read().Systems.SelectMany(x => x.Tables).First(x => x.Id == table.Id).Classes;

        Catalogue Read() => JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(_catalogueFile));

        class Catalogue
        {
            public CatalogueSystem[] Systems { get; set; }
        }

        class CatalogueSystem
        {
            public int Id { get; set; }
            public string Title { get; set; }
            public CatalogueTable[] Tables { get; set; }
        }

        class CatalogueTable
        {
            public int Id { get; set; }
            public string Title { get; set; }
            public ClassDto[] Classes { get; set; }
        }
    }
}

namespace Tallenex.InfiniBim.ClassifierAPI.DTO
{
    public class ClassifierDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class TableDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class ClassDto
    {
        public string Title { get; set; }
        public string FullCode { get; set; }
        public ClassDto[] Children { get; set; } = new ClassDto[0];
    }
}

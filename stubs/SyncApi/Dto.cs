// Stand-in for the DTOs of Tallenex.InfiniBim.SyncApi, the maker's client of the InfiniBIM project
// server, which no registry serves. Only the members that the library and its example use.
using System.Collections.Generic;
using System.Linq;
using Tallenex.InfiniBim.ClassifierAPI.DTO;

namespace Tallenex.InfiniBim.SyncApi.DTO.Imports
{
    public class QueryDto
    {
        public string QueryType { get; set; }
        public string Project { get; set; }
        public string[] Ids { get; set; }
        public string[] Keys { get; set; }
        public string SystemType { get; set; }
    }

    /// <summary>
    /// Both a command sent to the server and the server's reply to a query.
    /// </summary>
    public class ImportDto
    {
        public string ImportType { get; set; }
        public string Project { get; set; }
        public SyncElementDto[] Elements { get; set; }
        public ModelDto[] Models { get; set; }
        public DefinitionDto[] Definitions { get; set; }
        public SystemTypeDto[] SystemTypes { get; set; }
        public SystemDto[] Systems { get; set; }
        public SystemTypeDto SystemType { get; set; }
        public SystemDto System { get; set; }
        public ImportClassificationTableDto ClassTable { get; set; }
    }

    public class SyncElementDto
    {
        public string UniqueId { get; set; }
        public ParamDto[] Params { get; set; }

        /// <summary>
        /// The param of that key; one with no value when the element has none.
        /// </summary>
        public ParamDto this[string key] => Params.FirstOrDefault(x => x.Key == key) ?? new ParamDto { Key = key };
    }

    public class ParamDto
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string FullCode { get; set; }
        public string Value { get; set; }
    }

    public class DefinitionDto
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string DataType { get; set; }
    }

    public class ModelDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class CategoryDto
    {
        public string Name { get; set; }
        public string BuildInName { get; set; }
    }

    public class FlatClassDto
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public List<string> ElementIds { get; set; } = new List<string>();
    }

    /// <summary>
    /// A table to import from the catalogue, a table to delete (Id, Action "delete"), or a class of
    /// a table that the command's Elements are put into or taken out of (Id, ClassCode, Action
    /// "classify" or "declassify").
    /// </summary>
    public class ImportClassificationTableDto
    {
        public string Id { get; set; }
        public string Action { get; set; }
        public string SystemName { get; set; }
        public int SystemId { get; set; }
        public string TableName { get; set; }
        public int TableId { get; set; }
        public ClassDto[] Classes { get; set; }
        public string ClassCode { get; set; }
    }

    public class ClassificationTablesDto
    {
        public string CassifierID { get; set; }
        public string TableName { get; set; }
        public int SystemId { get; set; }
        public int TableId { get; set; }
        public string SystemName { get; set; }
        public FlatClassDto[] Classes { get; set; }
    }

    public class SystemTypeDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Action { get; set; }
    }

    /// <summary>
    /// A system element with its children in one system type; as a command, Action "create",
    /// "new-parent", "relate" or "unrelate".
    /// </summary>
    public class SystemDto
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Action { get; set; }
        public string ParentId { get; set; }
        public string ParentRelationType { get; set; }
        public SystemDto[] Elements { get; set; }
    }

    public class UploadedFileDto
    {
        public string url { get; set; }
    }
}

namespace Tallenex.InfiniBim.SyncApi.DTO.Mappings
{
    public class ProjectMappingDto
    {
        public string Platform { get; set; }
        public List<SystemTableMappingDto> SystemTableMapping { get; set; }
    }

    public class SystemTableMappingDto
    {
        public string SystemTableId { get; set; }
        public string SystemId { get; set; }
        public string SystemName { get; set; }
        public string SystemTableName { get; set; }
        public List<ClassMappingDto> ClassMappings { get; set; } = new List<ClassMappingDto>();
    }

    public class ClassMappingDto
    {
        public string ClassCode { get; set; }
        public string ClassName { get; set; }
        public ParameterMappingDto[] ParameterMapping { get; set; }
    }

    public class ParameterMappingDto
    {
        public string CategoryName { get; set; }
        public string PropertyName { get; set; }
        public string Key { get; set; }
        public string Code { get; set; }
    }
}

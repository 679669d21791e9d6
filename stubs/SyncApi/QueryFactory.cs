// Stand-in for QueryFactory of Tallenex.InfiniBim.SyncApi: builds the queries and commands that
// the library sends through ICqrsInterface.
using System.Linq;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;

namespace Tallenex.InfiniBim.SyncApi
{
    public static class QueryFactory
    {
        /// <summary>
        /// The project's parameter definitions; keys, when given, keep only those definitions.
        /// </summary>
        public static QueryDto GetDefitions(string project, string[] keys = null) =>
            new QueryDto { QueryType = "definitions", Project = project, Keys = keys };

        public static QueryDto GetSystemTypes(string project) =>
            new QueryDto { QueryType = "system-types", Project = project };

        /// <summary>
        /// The elements of ids that the project holds, each with the params of keys only.
        /// </summary>
        public static QueryDto GetElementsById(string project, string[] ids, string[] keys) =>
            new QueryDto { QueryType = "elements", Project = project, Ids = ids, Keys = keys };

        public static QueryDto GetCompositeElements(string project, string[] ids, params string[] keys) =>
            GetElementsById(project, ids, keys);

        public static QueryDto GetClassificationSystems(string project) =>
            new QueryDto { QueryType = "classification-systems", Project = project };

        public static QueryDto GetSystems(string project, string systemType) =>
            new QueryDto { QueryType = "systems", Project = project, SystemType = systemType };

        public static ImportDto ClassifyElements(string project, string classifierId, string classCode, string[] ids) =>
            ClassCommand("classify", project, classifierId, classCode, ids);

        /// <summary>
        /// The way back from ClassifyElements: takes the elements out of that class.
        /// </summary>
        public static ImportDto DeclassifyElements(string project, string classifierId, string classCode, string[] ids) =>
            ClassCommand("declassify", project, classifierId, classCode, ids);

        public static ImportDto RelateSystemsQ(string project, string parentId, string[] ids, string systemType) =>
            SystemCommand("relate", project, parentId, ids, systemType);

        public static ImportDto UnrelateSystemsQ(string project, string parentId, string[] ids, string systemType) =>
            SystemCommand("unrelate", project, parentId, ids, systemType);

        public static ImportDto ResetSystemParentQ(string project, string parentId, string id, string systemType) =>
            new ImportDto
            {
                ImportType = "system", Project = project,
                System = new SystemDto { Action = "new-parent", Id = id, ParentId = parentId, ParentRelationType = systemType }
            };

        static ImportDto ClassCommand(string action, string project, string classifierId, string classCode, string[] ids) =>
            new ImportDto
            {
                ImportType = "classification", Project = project,
                ClassTable = new ImportClassificationTableDto { Id = classifierId, ClassCode = classCode, Action = action },
                Elements = ids.Select(x => new SyncElementDto { UniqueId = x }).ToArray()
            };

        static ImportDto SystemCommand(string action, string project, string parentId, string[] ids, string systemType) =>
            new ImportDto
            {
                ImportType = "system", Project = project,
                System = new SystemDto
                {
                    Action = action, ParentId = parentId, ParentRelationType = systemType,
                    Elements = ids.Select(x => new SystemDto { Id = x }).ToArray()
                }
            };
    }
}

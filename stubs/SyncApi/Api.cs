// Stand-in for Api of Tallenex.InfiniBim.SyncApi, the maker's client of the InfiniBIM project
// server. The server can't be had, so this client does the server's work itself on data kept in a
// JSON file whose path is the api address: every query answers from that file, every import
// changes it and writes it back. The token is not checked (sign-in is not rebuilt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tallenex.InfiniBim.ClassifierAPI.DTO;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;

namespace Tallenex.InfiniBim.SyncApi
{
    public class Api : ICqrsInterface
    {
        static readonly object FileLock = new object();
        readonly string _dataFile;
        readonly ISerializer _json = new NewtonsoftJsonSerializer();

        public Api(string api, string token)
        {
            _dataFile = api;
        }

        public ImportDto Query(QueryDto query) => Query<ImportDto>(query);

        public T Query<T>(QueryDto query)
        {
            lock (FileLock)
                return _json.Deserialize<T>(_json.Serialize(Answer(Read(), query)));
        }

        public string Import(ImportDto import)
        {
            lock (FileLock)
            {
                var data = Read();
                var reply = Execute(data, import);
                File.WriteAllText(_dataFile, _json.Serialize(data));
                return _json.Serialize(reply);
            }
        }

        public T Import<T>(ImportDto import) => _json.Deserialize<T>(Import(import));

        public Task<string> ImportAsync(ImportDto import) => Task.Run(() => Import(import));

        public Task<T> ImportAsync<T>(ImportDto import) => Task.Run(() => Import<T>(import));

        /// <summary>
        /// Keeps a copy of the file in a folder beside the data file; the url is the copy's address.
        /// </summary>
        public UploadedFileDto UploadFile(string path)
        {
            var folder = Directory.CreateDirectory(_dataFile + ".files");
            var copy = Path.Combine(folder.FullName, Guid.NewGuid().ToString("N") + "-" + Path.GetFileName(path));
            File.Copy(path, copy);
            return new UploadedFileDto { url = new Uri(copy).AbsoluteUri };
        }

        ServerData Read() => _json.Deserialize<ServerData>(File.ReadAllText(_dataFile));

        object Answer(ServerData data, QueryDto query)
        {
            if (query.QueryType == "models")
                return new ImportDto { Models = data.Models.ToArray() };

            var project = data.Projects[query.Project];
            switch (query.QueryType)
            {
                case "definitions":
                    return new ImportDto { Definitions = project.Definitions.Where(x => query.Keys == null || query.Keys.Contains(x.Key)).ToArray() };
                case "system-types":
                    return new ImportDto { SystemTypes = project.SystemTypes.ToArray() };
                case "elements":
                    return new ImportDto
                    {
                        Elements = project.Elements.Where(x => query.Ids.Contains(x.UniqueId)).Select(x => new SyncElementDto
                        {
                            UniqueId = x.UniqueId,
                            Params = x.Params.Where(p => query.Keys == null || query.Keys.Contains(p.Key)).ToArray()
                        }).ToArray()
                    };
                case "classification-systems":
                    return project.ClassificationTables;
                case "systems":
                    return new ImportDto { Systems = project.Systems.Where(x => !project.Relations.Any(r => r.SystemType == query.SystemType && r.ChildId == x)).Select(x => project.SystemTree(x, query.SystemType)).ToArray() };
                default:
                    throw new InvalidOperationException("Unknown query " + query.QueryType);
            }
        }

        ImportDto Execute(ServerData data, ImportDto import)
        {
            var project = data.Projects[import.Project];
            var reply = new ImportDto { ImportType = import.ImportType, Project = import.Project };
            // An import that names no type carries elements and their params, as the attachment
            // upload sends them: it is taken as an element import.
            switch (import.ImportType)
            {
                case null:
                case "elements":
                    reply.Elements = import.Elements.Select(x => project.SetParams(x.UniqueId, x.Params)).ToArray();
                    break;
                case "classification_table":
                    if (import.ClassTable.Action == "delete")
                        project.ClassificationTables.RemoveAll(x => x.CassifierID == import.ClassTable.Id);
                    else
                        project.ClassificationTables.Add(NewTable(import.ClassTable));
                    break;
                case "classification":
                    Classify(project, import);
                    break;
                case "system-type":
                    reply.SystemType = SystemType(project, import.SystemType);
                    break;
                case "system":
                    reply.System = System(data, project, import.System);
                    break;
                default:
                    throw new InvalidOperationException("Unknown import " + import.ImportType);
            }
            return reply;
        }

        static ClassificationTablesDto NewTable(ImportClassificationTableDto table)
        {
            var classes = new List<FlatClassDto>();

            void Flatten(IEnumerable<ClassDto> level, string parentId)
            {
                foreach (var c in level ?? new ClassDto[0])
                {
                    var flat = new FlatClassDto { Id = NewId(), ParentId = parentId, Code = c.FullCode, Name = c.Title };
                    classes.Add(flat);
                    Flatten(c.Children, flat.Id);
                }
            }

            Flatten(table.Classes, "0");
            return new ClassificationTablesDto
            {
                CassifierID = NewId(), TableName = table.TableName, TableId = table.TableId,
                SystemName = table.SystemName, SystemId = table.SystemId, Classes = classes.ToArray()
            };
        }

        static void Classify(ProjectData project, ImportDto import)
        {
            var classTable = project.ClassificationTables.First(x => x.CassifierID == import.ClassTable.Id);
            var target = classTable.Classes.First(x => x.Code == import.ClassTable.ClassCode);
            var ids = import.Elements.Select(x => x.UniqueId).ToArray();

            if (import.ClassTable.Action == "declassify")
            {
                target.ElementIds.RemoveAll(ids.Contains);
                foreach (var element in project.Elements.Where(x => ids.Contains(x.UniqueId)))
                    element.Params = element.Params.Where(x => !(x.Key == "ICI_Class_Code" && x.Value == target.Code)).ToArray();
                return;
            }

            target.ElementIds.AddRange(ids.Except(target.ElementIds).ToArray());
            foreach (var id in ids)
                project.SetParam(id, "ICI_Class_Code", target.Code);
        }

        static SystemTypeDto SystemType(ProjectData project, SystemTypeDto command)
        {
            if (command.Action == "create")
            {
                var created = new SystemTypeDto { Id = NewId(), Name = command.Name };
                project.SystemTypes.Add(created);
                return created;
            }

            var stored = project.SystemTypes.First(x => x.Id == command.Id);
            stored.Name = command.Name;
            return stored;
        }

        static SystemDto System(ServerData data, ProjectData project, SystemDto command)
        {
            switch (command.Action)
            {
                case "create":
                    var id = NewId();
                    project.SetParam(id, "IDN_Product_Name", command.Title);
                    project.SetParam(id, "IDP_Product_ID", "S" + ++data.LastProductNumber);
                    project.Systems.Add(id);
                    if (command.ParentId != null)
                        project.Relate(command.ParentId, id, command.ParentRelationType);
                    return project.SystemTree(id, command.ParentRelationType);
                case "new-parent":
                    project.Relate(command.ParentId, command.Id, command.ParentRelationType);
                    break;
                case "relate":
                    foreach (var child in command.Elements)
                        project.Relate(command.ParentId, child.Id, command.ParentRelationType);
                    break;
                case "unrelate":
                    var ids = command.Elements.Select(x => x.Id).ToArray();
                    project.Relations.RemoveAll(x => x.SystemType == command.ParentRelationType && x.ParentId == command.ParentId && ids.Contains(x.ChildId));
                    break;
                default:
                    throw new InvalidOperationException("Unknown system action " + command.Action);
            }
            return command;
        }

        static string NewId() => Guid.NewGuid().ToString();
    }

    /// <summary>
    /// What the server holds: its models, each project's data by model id, and the last product
    /// number it gave a system.
    /// </summary>
    class ServerData
    {
        public List<ModelDto> Models { get; set; } = new List<ModelDto>();
        public Dictionary<string, ProjectData> Projects { get; set; } = new Dictionary<string, ProjectData>();
        public int LastProductNumber { get; set; }
    }

    class ProjectData
    {
        public List<DefinitionDto> Definitions { get; set; } = new List<DefinitionDto>();
        public List<SyncElementDto> Elements { get; set; } = new List<SyncElementDto>();
        public List<ClassificationTablesDto> ClassificationTables { get; set; } = new List<ClassificationTablesDto>();
        public List<SystemTypeDto> SystemTypes { get; set; } = new List<SystemTypeDto>();

        /// <summary>
        /// Ids of the elements created as systems: each is a root of every system type in which it
        /// has no parent.
        /// </summary>
        public List<string> Systems { get; set; } = new List<string>();
        public List<SystemRelation> Relations { get; set; } = new List<SystemRelation>();

        public SyncElementDto SetParams(string id, IEnumerable<ParamDto> parameters)
        {
            var element = Elements.FirstOrDefault(x => x.UniqueId == id);
            if (element == null)
                Elements.Add(element = new SyncElementDto { UniqueId = id, Params = new ParamDto[0] });
            element.Params = element.Params.Where(x => parameters.All(p => p.Key != x.Key)).Concat(parameters).ToArray();
            return element;
        }

        public void SetParam(string id, string key, string value)
        {
            var definition = Definitions.FirstOrDefault(x => x.Key == key);
            SetParams(id, new[] { new ParamDto { Key = key, Value = value, Name = definition?.Name ?? key, FullCode = definition?.Code } });
        }

        /// <summary>
        /// An element has one parent in a system type, so relating it moves it.
        /// </summary>
        public void Relate(string parentId, string childId, string systemType)
        {
            Relations.RemoveAll(x => x.SystemType == systemType && x.ChildId == childId);
            Relations.Add(new SystemRelation { SystemType = systemType, ParentId = parentId, ChildId = childId });
        }

        public SystemDto SystemTree(string id, string systemType)
        {
            var element = Elements.FirstOrDefault(x => x.UniqueId == id);
            return new SystemDto
            {
                Id = id,
                Code = element?["IDP_Product_ID"].Value,
                Title = element?["IDN_Product_Name"].Value,
                Elements = Relations.Where(x => x.SystemType == systemType && x.ParentId == id)
                    .Select(x => SystemTree(x.ChildId, systemType)).ToArray()
            };
        }
    }

    class SystemRelation
    {
        public string SystemType { get; set; }
        public string ParentId { get; set; }
        public string ChildId { get; set; }
    }
}

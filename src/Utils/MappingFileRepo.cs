/*
 * Reads and writes a whole mapping file through the given serializer, overwriting it on every save
 * with no backups. The constructor creates an empty file when none exists, so Read then passes an
 * empty string to the serializer.
 */
using System.IO;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniSync.Core.Interfaces;

namespace Tallenex.InfiniSync.Core.Utils
{
    public class MappingFileRepo<T> : IMappingRepository<T>
    {
        private DirectoryInfo _mappingDir;
        private FileInfo _mainMappingFile;
        private string _projectId;
        private ISerializer _serializer;



        public MappingFileRepo(string file, string projectId, ISerializer serializer)
        {
            _serializer = serializer;

            _mainMappingFile = new FileInfo(file);
            _mappingDir = _mainMappingFile.Directory;
            _projectId = projectId;

            if (!_mainMappingFile.Exists)
            {
                File.WriteAllText(_mainMappingFile.FullName, "");
            }
        }

        public T Read()
        {
            var text = File.ReadAllText(_mainMappingFile.FullName);
            return _serializer.Deserialize<T>(text);
        }

        public void Save(T map)
        {
            var text = _serializer.Serialize(map);
            File.WriteAllText(_mainMappingFile.FullName, text);
        }
    }
}

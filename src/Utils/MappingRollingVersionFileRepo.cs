/*
 * Stores a mapping in one file and keeps earlier contents as numbered siblings: Save renames the
 * current file to name.NNN.ext, writes the new text to the original path, then prunes backups down
 * to the keep count. Read reports an empty file with DataException.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniSync.Core.Interfaces;

namespace Tallenex.InfiniSync.Core.Utils
{
    public class MappingRollingVersionFileRepo<T> : IMappingRepository<T>
    {
        private DirectoryInfo _dir;
        private FileInfo _file;
        private ISerializer _serializer;
        private int _versionKeepCount;

        public MappingRollingVersionFileRepo(string mapFile, ISerializer serializer, int VersionKeepCount)
        {
            _serializer = serializer;
            _versionKeepCount = VersionKeepCount;

            _file = new FileInfo(mapFile);
            _dir = _file.Directory;

            // Creating the file gives the first Save something to rename, so that save stores the
            // empty file as the first backup.
            if (!_file.Exists)
            {
                File.WriteAllText(_file.FullName, "");
            }
        }

        /// <summary>
        /// Next backup number = highest numeric last dot part among sibling files named this file's
        /// name, a dot part and its extension, plus 1. For example, map.001.json and map.007.json
        /// give 8, and map2.009.json is not counted. With none, it gives 1.
        /// </summary>
        int findNextFileVersion()
        {
            int version = 1;
            var filesInDir = Directory.EnumerateFiles(_dir.FullName).Except(new[] {_file.FullName});

            var jsonFiles = filesInDir.Where(x => x.EndsWith(_file.Extension));

            var gg1 = jsonFiles.Select(x => new FileInfo(x)).Select(x => new
            {
                file = x, Name = x.Name, parts = x.NameWithoutExt().Split('.')
            });

            var gg = gg1.Where(x => x.parts.Length > 1 && string.Join(".", x.parts.Take(x.parts.Length - 1)) == _file.NameWithoutExt());
            var sequences = gg.Where(x => int.TryParse(x.parts.Last(), NumberStyles.Integer, CultureInfo.CurrentCulture,
                out version)).Select(x => Int32.Parse(x.parts.Last()));

            if (sequences.Any())
            {
                var max = sequences.Max();
                return max + 1;
            }

            return 1;
        }

        /// <summary>
        /// Uses the same name filter as findNextFileVersion, sorts matches by number in descending
        /// order and deletes all past the first KeepCount; with 10 kept and backups 001 to 011,
        /// only 001 is deleted.
        /// </summary>
        void DeleteOldVersions(int KeepCount)
        {
            int version = 1;
            var filesInDir = Directory.EnumerateFiles(_dir.FullName).Except(new[] { _file.FullName });
            var jsonFiles = filesInDir.Where(x => x.EndsWith(_file.Extension));

            var gg1 = jsonFiles.Select(x => new FileInfo(x)).Select(x => new
            {
                file = x, Name = x.Name, parts = x.NameWithoutExt().Split('.')
            });

            var gg = gg1.Where(x => x.parts.Length > 1 && string.Join(".", x.parts.Take(x.parts.Length - 1)) == _file.NameWithoutExt());
            var sequences = gg.Where(x => int.TryParse(x.parts.Last(), NumberStyles.Integer, CultureInfo.CurrentCulture,
                out version)).OrderByDescending(x => Int32.Parse(x.parts.Last()));

            sequences.Skip(KeepCount).ToList().ForEach(x => File.Delete(x.file.FullName));
        }

        public T Read()
        {
            var text = File.ReadAllText(_file.FullName);
            
            // Empty or new files raise DataException, which InitNewFile treats as a fresh map.
            if (String.IsNullOrEmpty(text))
                throw new DataException("File is empty");
            
            return _serializer.Deserialize<T>(text);
        }

        public void Save(T map)
        {
            // Serializing first means a serializer failure leaves the file and its backups
            // untouched.
            var text = _serializer.Serialize(map);


            // The d3 format pads to three digits, so version 8 gives map.008.json; from 1000 up
            // the name grows to four digits.
            File.Move(_file.FullName,
                Path.Combine(_file.DirectoryName,
                    $"{_file.NameWithoutExt()}.{this.findNextFileVersion():d3}{_file.Extension}"));


            File.WriteAllText(_file.FullName, text);

            // Pruning runs after the write, so the keep count applies to backups only, not to the
            // main file.
            DeleteOldVersions(_versionKeepCount);
        }
    }
}

/*
 * Keeps one project mapping in memory and persists it to a JSON file the user picks or creates,
 * through a repository that keeps ten numbered backups. InitNewFile must run before GetCateoryMap,
 * which reads _map directly; UpdateCategory calls it when nothing is loaded and then saves after
 * every change. GetMap returns null until a map is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Localization = Tallenex.Pelvodor.Mui.Localization;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Models;
using MessageBox = System.Windows.MessageBox;

namespace Tallenex.InfiniSync.Core.Utils
{
    public class FileMappingBehaviour : IMappingBehaviour
    {
        /// <summary>
        /// Set in InitNewFile when a file is chosen or created; UpdateCategory saves through it.
        /// </summary>
        private IMappingRepository<ProjectMappingDto> _repo;
        private AppPlatform _platform;
        private string _projectName;
        private ProjectMappingDto _map;

        public FileMappingBehaviour(AppPlatform platform, string ProjectName)
        {
            _platform = platform;
            _projectName = ProjectName;
        }

        public ProjectMappingDto GetMap()
        {
            return _map;
        }

        /// <summary>
        /// Changes the map and saves at once. With no map loaded yet, InitNewFile is asked for one
        /// first.
        /// </summary>
        public void UpdateCategory(IEnumerable<MappingModel> map, ClassifierTableModel classSystem, ClassModel model)
        {
            if (_map == null)
                InitNewFile();
            _map = _map.UpdateClassMapping(map, classSystem, model);
            _repo.Save(_map);
        }

        /// <summary>
        /// ClassSystemId is compared with the stored SystemTableId. A missing table or class gives
        /// an empty array, and a map that was never loaded throws NullReferenceException.
        /// </summary>
        public IEnumerable<ParameterMappingDto> GetCateoryMap(string ClassSystemId, string classCode)
        {
            var sysTable = _map.SystemTableMapping.FirstOrDefault(x => x.SystemTableId == ClassSystemId);

            if (sysTable == null)
                return new ParameterMappingDto[0];

            // Classes are matched by code, as UpdateClassMapping stores them.
            var catMap =
                sysTable.ClassMappings.FirstOrDefault(x => x.ClassCode == classCode);

            if (catMap == null)
                return new ParameterMappingDto[0];

            return catMap.ParameterMapping;
        }


        /// <summary>
        /// Loops until a map is set and a break runs; each catch decides whether to retry or stop.
        /// Exceptions other than the four caught here leave the method.
        /// </summary>
        public void InitNewFile()
        {
            while (true)
            {
                try
                {
                    var file = Extentions.OpenMappingFile();
                    _repo = new MappingRollingVersionFileRepo<ProjectMappingDto>(
                        file,
                        new NewtonsoftJsonSerializer(),
                        10);

                    // An empty file makes Read throw DataException, which is handled below as a
                    // fresh map.
                    var result = _repo.Read();

                    // The file's Platform must equal _platform.ToString(), as written for new
                    // maps; otherwise the user is told and picks again.
                    if (result.Platform != _platform.ToString())
                        throw new InvalidDataException(String.Format(Localization.GetString("messageMappingFileIsFor", "This mapping file is for {0}"), result.Platform));


                    _map = result;
                    break;
                }
                catch (OperationCanceledException)
                {
                    // On cancel, "Yes" creates a new file and loops again, so the user is still
                    // asked to pick a file; cancelling the new file's dialog loops too. "No"
                    // leaves the loop only if a map was set earlier, for example by that "Yes".
                    var openNew = MessageBox.Show(Localization.GetString("messageCreateEmptyMapFileQuestion", "Create empty mapping file?"), Localization.GetString("labelQuestion", "Question"),
                        MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (openNew == MessageBoxResult.Yes)
                    {
                        string ff;
                        try
                        {
                            ff = Extentions.CreateMappingFile(_platform, _projectName);
                        }
                        catch (OperationCanceledException)
                        {
                            continue;
                        }

                        _repo = new MappingRollingVersionFileRepo<ProjectMappingDto>(
                            ff,
                            new NewtonsoftJsonSerializer(),
                            10);

                        // The new file is still empty on disk and is first written when
                        // UpdateCategory saves.
                        _map = new ProjectMappingDto()
                        {
                            Platform = _platform.ToString(),
                            SystemTableMapping = new List<SystemTableMappingDto>(50)
                        };
                    }

                    if (openNew == MessageBoxResult.No && _map!=null)
                        break;

                }
                catch (InvalidDataException e)
                {
                    // The answer is not read; either button leads back to the file dialog.
                    MessageBox.Show(String.Format(Localization.GetString("messageMappingSelectionFailedForPlatform", "{0}. Pick one for {1}"), e.Message, _platform), Localization.GetString("labelInfo", "Info"),
                        MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                }
                catch (DataException)
                {
                    // Read throws this for an empty file; the repo already points at that file, so
                    // the fresh map is written there on the first save.
                    _map = new ProjectMappingDto()
                    {
                        Platform = _platform.ToString(),
                        SystemTableMapping = new List<SystemTableMappingDto>(50)
                    };

                    break;
                }
                catch (SerializationException)
                {
                    // Unreadable content brings a warning and loops back to the file dialog.
                    MessageBox.Show(Localization.GetString("messageUnsupportedFileContentTryAnother", "Unsupported file content. Try different file"), Localization.GetString("labelWarning", "Warning"),
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
    }
}

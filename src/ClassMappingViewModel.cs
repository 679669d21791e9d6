/*
 * Presents classifier tables with the classes at the bottom of each, and wires the commands for
 * mapping and sending their elements. The selected table decides which classes are shown. The
 * mapping behaviour's map is searched per table by id and then per class by code. ShowMapping
 * opens an editor whose edits reach the behaviour only on Save, and SaveMapping writes the
 * behaviour's map to JSON. SyncOne and ExecuteSync turn a class's mapping and element ids into an
 * import request and await the API, and sync errors end in a message box rather than escaping the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;
using Microsoft.Win32;
using Localization = Tallenex.Pelvodor.Mui.Localization;
using System.Windows;

namespace Tallenex.InfiniSync.Core
{
    public class ClassMappingViewModel : ChangingModel
    {
        private DefinitionDto[] cloud_definitions;
        private ObservableCollection<ClassifierTableModel> classificationTables;
        private ObservableCollection<ClassModel> categories;
        private IEnumerable<ClassModel> enumerable;
        private IDtoToModelMapper dtoToModelMapper;
        private ClassifierTableModel selectedTable;

        public ObservableCollection<ClassifierTableModel> ClassificationTables
        {
            get { return classificationTables; }
            set
            {
                if (Equals(value, classificationTables)) return;
                classificationTables = value;
                OnPropertyChanged("ClassificationTables");
            }
        }

        public ClassifierTableModel SelectedTable
        {
            get { return selectedTable; }
            set
            {
                if (Equals(value, selectedTable)) return;
                selectedTable = value;

                // Categories is rebuilt from the new table's bottom classes; FilteredClasses is
                // computed from it, so its notice is raised here too.
                Categories = new ObservableCollection<ClassModel>(value.BottomClasses);

                OnPropertyChanged("SelectedTable");
                OnPropertyChanged("Categories");

                OnPropertyChanged("FilteredClasses");
            }
        }


        public IEnumerable<ClassModel> FilteredClasses
        {
            // Evaluated on every read and keeps only classes that have elements, so a class with
            // ElementCount 0 is hidden.
            get { return Categories.Where(x => x.ElementCount > 0); }
        }

        public ObservableCollection<ClassModel> Categories
        {
            get { return categories; }
            set
            {
                if (Equals(value, categories)) return;
                categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public ICommand ShowMapping { get; set; }
        public ICommand ExecuteSync { get; set; }
        public ICommand Close { get; set; }
        public ICommand SyncOne { get; set; }
        public ICommand LoadMapping { get; set; }
        public ICommand SaveMapping { get; set; }

        public ClassMappingViewModel(SyncState state, DefinitionDto[] cloud_definitions,
            IDtoToModelMapper mappingFactory, IEnumerable<ClassifierTableModel> SyncTables,
            ICqrsInterface api, ICqrsImportMapper mapper, IMappingBehaviour mapBehaviour)
        {
            string projectId = state.Project.Id;
            ClassificationTables = new ObservableCollection<ClassifierTableModel>(SyncTables);

            // ClassificationTables must be filled first. With no tables, FirstOrDefault gives
            // null, the setter returns early on its equality check, and Categories stays null.
            this.SelectedTable = ClassificationTables.FirstOrDefault();

            SyncOne = new GenericCommand(async p =>
            {
                try
                {
                    var category = p as ClassModel;

                    // Throws MissingFieldException when no map is loaded; here the broad catch
                    // below shows it as a failed sync.
                    var currentMap = getSelectedTableMap(mapBehaviour);

                    // Unlike the editor, which uses the definitions passed to the constructor,
                    // this builds rows from definitions queried from the API when the class has a
                    // stored mapping.
                    var map = CategoryMapModel(projectId, mappingFactory, api, currentMap.ClassMappings, category);

                    var model = mapper.MapToDtoWithParams(projectId, category.ElementGuids, map.MappingCollection);

                    var r = await api.ImportAsync(model);

                    MessageBox.Show(Localization.GetString("messageSyncCompleted", "Synchronisation completed!"), Localization.GetString("labelSynchronisation", "Synchronisation"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception e)
                {
                   MessageBox.Show(string.Format(Localization.GetString("messageSyncFailedInfo", "Synchronisation Failed.\r\nReason:{0}\r\nStacktrace:\r\n {1}"), e.Message, e.StackTrace));
                }
            }, "SyncOne");

            var parameterMapView = new ParameterMapView();

            ShowMapping = new GenericCommand(p =>
            {
                var model = p as ClassModel;
                // A closed window cannot be shown again, so an earlier editor is closed and
                // replaced with a new one.
                if (parameterMapView.IsInitialized)
                {
                    parameterMapView.Close();
                    parameterMapView = new ParameterMapView();
                }

                // Null when no map is loaded or the table holds no mapping for this class code;
                // default mapping models are then built from the definitions alone.
                var mapping = getCurrentMap(mapBehaviour, model);
                parameterMapView.SizeToContent = System.Windows.SizeToContent.Width;
                MappingModel[] collection;
                if (mapping == null)
                {
                    collection = mappingFactory.GetMappingModels(cloud_definitions, model.ElementGuids.ToArray());
                }
                else
                {
                    collection = mappingFactory.GetMappingModels(cloud_definitions, model.ElementGuids.ToArray(), mapping);
                }

                var map = new CategoryMapModel(collection);

                var vm = new ParameterMapViewModel(map);

                vm.Cancel = new GenericCommand(p1 =>
                {
                    parameterMapView.Close();
                }, "Cancel");

                // Adds one row built from a placeholder definition for the class's elements; the
                // row lives only in this editor's collection until Save.
                vm.AddNewDefinition = new GenericCommand(_ =>
                {
               
                    map.MappingCollection.Add(mappingFactory.GetMappingModels(new DefinitionDto[]
                    {
                        new DefinitionDto() { Name = "new param"  }
                    }, model.ElementGuids.ToArray()).First());
                }, "AddNewDefinition");

                vm.Save = new GenericCommand(p1 =>
                {
                    // Only Save writes to the behaviour, using the table selected at that moment;
                    // Cancel just closes, and the next ShowMapping rebuilds the rows from the
                    // behaviour, dropping unsaved edits.
                    mapBehaviour.UpdateCategory(map.MappingCollection, selectedTable, model);
                    parameterMapView.Close();

                }, "Save");

                parameterMapView.DataContext = vm;
                parameterMapView.Show();

            }, "ShowMapping");



            SaveMapping = new GenericCommand(p =>
            {
                var dialog = new SaveFileDialog();
                dialog.AddExtension = true;
                // The suggested name joins the platform and the lowered project name with spaces
                // turned to underscores, so a project named "North Wing" ends in "-north_wing".
                dialog.FileName = state.Platform + "-" + state.Project.Name.ToLowerInvariant().Replace(" ","_");
                dialog.DefaultExt = ".json";
                dialog.DefaultExt = ".json";
                dialog.Filter = "Mapping file (*.json)|*.json|All files (*.*)|*.*";
                dialog.FilterIndex = 0;
                // The file is written only when the user confirms a name; cancelling the dialog
                // writes nothing.
                dialog.FileOk += (sender, args) =>
                {

                    var map = mapBehaviour.GetMap();

                    var _json = new NewtonsoftJsonSerializer();
                    var str = _json.Serialize(map);

                    System.IO.File.WriteAllText(dialog.FileName, str);

                };
                var result = dialog.ShowDialog();

            }, "SaveMapping");

            LoadMapping = new GenericCommand(p =>
            {


                // Hands the whole action to the mapping behaviour; this view model keeps no state
                // of its own for it.
                mapBehaviour.InitNewFile();

            }, "LoadMapping");

            ExecuteSync = new GenericCommand(async p =>
            {
                try
                {
                    // Classes are imported one after another, each awaited before the next. An
                    // exception stops the loop, and the imports already finished stay done. With
                    // no bottom classes, the completion message appears without any import.
                    foreach (var category in SelectedTable.BottomClasses)
                    {
                        var cat = new CategoryDto()
                        {
                            Name = category.Dto.Name,
                            BuildInName = category.Dto.Code
                        };
                        
                        // Looked up again on each pass, so the first class already throws if no
                        // map is loaded.
                        var currentMap = getSelectedTableMap(mapBehaviour);

                        var map = CategoryMapModel(projectId, mappingFactory, api,currentMap.ClassMappings, category);

                        var model = mapper.MapToDtoWithParams(projectId, category.ElementGuids, map.MappingCollection);
                        var r = await api.ImportAsync(model);
                    }

                    MessageBox.Show(Localization.GetString("messageSyncCompleted", "Synchronisation completed!"), Localization.GetString("labelSynchronisation", "Synchronisation"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (MissingFieldException e)
                {
                    // A missing map is reported as information rather than as a failure, using the
                    // text built in getSelectedTableMap.
                    MessageBox.Show(e.Message, Localization.GetString("labelInfo", "Info"), MessageBoxButton.OK, MessageBoxImage.Information,
                        MessageBoxResult.OK);
                }
                catch (Exception e)
                {
                    // Full exception details go to the trace listeners before the shorter message
                    // is shown to the user.
                    Trace.TraceError("msg: {0} \r\nStackTrace: {1}\r\nSource: {2}\r\nData: {3}\r\nTargetSite:{4}", e.Message, e.StackTrace, e.Source, e.Data, e.TargetSite.ToString());
                    MessageBox.Show(string.Format(Localization.GetString("messageSyncFailedInfo", "Synchronisation Failed.\r\nReason:{0}\r\nStacktrace:\r\n {1}"), e.Message, e.StackTrace));
               
                }


            }, "ExecuteSync");
        }

        /// <summary>
        /// Throws MissingFieldException when the behaviour has no map at all; the sync commands
        /// rely on this to report that nothing is mapped.
        /// </summary>
        private SystemTableMappingDto getSelectedTableMap(IMappingBehaviour mapBehaviour)
        {
            var map = mapBehaviour.GetMap();

            if (map == null)
                throw new MissingFieldException(string.Format(Localization.GetString("messageNoMappingsFoundNothingForSync", "No Mappings Found. There is nothing to Sync"), SelectedTable.SystemName,
                    SelectedTable.TableName));

            // Ids are compared as strings, so SystemTableId must equal TableId.ToString() exactly.
            var currentMap = map.SystemTableMapping.FirstOrDefault(x => x.SystemTableId == SelectedTable.TableId.ToString());

            // A table with no stored mapping yields a new empty mapping object instead of null, so
            // callers need no null check on the result.
            if (currentMap == null) currentMap = new SystemTableMappingDto();
            return currentMap;
        }

        private ClassMappingDto getCurrentMap(IMappingBehaviour mapBehaviour, ClassModel model)
        {
            // With no mapping loaded yet there is no stored mapping for the class either.
            if (mapBehaviour.GetMap() == null)
                return null;

            var currentMap = getSelectedTableMap(mapBehaviour);

            // The first class mapping with the class's code wins, and later duplicates are
            // ignored.
            var mapping = currentMap.ClassMappings.FirstOrDefault(x => x.ClassCode == model.Dto.Code);
            return mapping;
        }

        /// <summary>
        /// Builds the rows used for an import. A class without a stored mapping yields an empty
        /// collection. Otherwise, current definitions are queried from the API and combined with
        /// the stored class mapping.
        /// </summary>
        private static CategoryMapModel CategoryMapModel(string projectId, IDtoToModelMapper dtoToModelMapper , ICqrsInterface api, List<ClassMappingDto> mapping, ClassModel category)
        {
            CategoryMapModel map;
            var mapMapping = mapping.FirstOrDefault(x => x.ClassCode == category.Dto.Code);

            if (mapMapping == null) map = new CategoryMapModel(new MappingModel[0]);
            else
            {
                var definitions = api.Query(QueryFactory.GetDefitions(projectId, null)).Definitions;
                var collection = dtoToModelMapper.GetMappingModels(definitions, category.ElementGuids.ToArray(),
                    mapMapping);
                map = new CategoryMapModel(collection);
            }
            return map;
        }
    }
}

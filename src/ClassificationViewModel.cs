/*
 * Backs a classification panel with commands that add, replace or remove the selected model
 * elements in the selected bottom class, add or remove links, attach documents, import element
 * parameters and manage classification tables, all through the APIs held by the shared SyncState.
 * Most commands are enabled only while state.IsConnected. Membership changes go through
 * AddElementsToCategory and RemoveElementsFromCategroy, which send ids to the server in slices of
 * 500 via ImportInBatches and only then update the class's local ElementGuids and ElementCount.
 * Before adding, FindDuplicatesInOtherCats looks for the same ids in other classes so the user can
 * move them instead of leaving them in two classes. UpdateClassSelection keeps SelectedClass and
 * SelectedTable in step with the tree's selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Localization = Tallenex.Pelvodor.Mui.Localization;
using Tallenex.InfiniBim.ClassifierAPI;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;
using Tallenex.InfiniSync.Core.ViewModels;
using Tallenex.InfiniSync.Core.Views;
using Tallenex.AppInfo;
using Tallenex.InfiniBim.ClassifierAPI.DTO;

namespace Tallenex.InfiniSync.Core
{
    public partial class ClassificationViewModel : ChangingModel
    {
        private ClassModel _selectedClass;
        private readonly ICqrsImportMapper _mapper;
        private SysElementModel _selectedSysElement;
        /// <summary>
        /// Turns the link payload in buildLink and the table preview in AddClassifierCommand into
        /// strings.
        /// </summary>
        private readonly ISerializer _serializer;
        private ClassifierTableModel _selectedTable;


        public ICommand UploadFile { get; private set; }

        /// <summary>
        /// Model for Link addition
        /// </summary>
        private class ElementUrlJson
        {
            /// <summary>
            /// The two fields are what buildLink serializes and Base64-encodes into the link
            /// fragment.
            /// </summary>
            public string project_id;
            public string element_id;
        }

        /// <summary>
        /// Shared session: the connection flag, project, server, sync and classifier APIs and the
        /// loaded classifier tables are all read from it.
        /// </summary>
        public SyncState state { get; private set; }

        /// <summary>
        /// Only wires up commands; nothing is sent to the server until a command runs.
        /// </summary>
        public ClassificationViewModel(SyncState state,
            ISimpleSelector selector,
            IDtoToModelMapper dtoToModelMapper,
            ICqrsImportMapper mapper,
            IHyperLinker linker,
            ISerializer serializer,
          IParamRecorder recorder

            )
        {
            this.state = state;
            _serializer = serializer;
            _mapper = mapper;

            // Replaces the selected class's whole membership with the current selection, unlike
            // AddSelected which only appends. Like AddSelected, it works on bottom classes only.
            ResetSelected = new GenericCommand(p =>
               {
                   // With no class selected, or a class that is not at the bottom of the tree, the
                   // command does nothing.
                   if (SelectedClass != null && SelectedClass.IsBottom)
                   {
                       var selected = selector.GetSelected();
                       // duplicates is a lazy sequence, so Any() runs the search once and the
                       // foreach runs it again.
                       var duplicates = FindDuplicatesInOtherCats(selected,
                           SelectedClass);

                       if(duplicates.Any())
                       {
                           // Answering No leaves everything unchanged, the reset of this class
                           // included.
                           if (MessageBox.Show(Localization.GetString("messageDoYouWantToRemoveDuplicatedElementsFromOtherCategories", "Remove duplicated elements from other categories?"),
                                   Localization.GetString("labelDuplicatesFound", "Duplicates Found"),
                                   MessageBoxButton.YesNo,
                                   MessageBoxImage.Question) == MessageBoxResult.Yes) 

                           {
                               foreach (var d in duplicates)
                               {
                                   RemoveElementsFromCategroy(d.Item2, d.Item1);
                               }

                               // The class is emptied on the server and locally before the
                               // selection is added; with members {a,b} and selection {b,c}, b is
                               // declassified then classified again and the class ends as {b,c}.
                               RemoveElementsFromCategroy(SelectedClass.ElementGuids.ToArray(), SelectedClass);
                               AddElementsToCategory(selected, SelectedClass);
                           }
                       }
                       else
                       {
                           RemoveElementsFromCategroy(SelectedClass.ElementGuids.ToArray(), SelectedClass); 
                           AddElementsToCategory(selected, SelectedClass);
                       }
                   }
               }, () => state.IsConnected, "ResetSelected");

            AddLinksToSelected = new GenericCommand(p =>
            {
                // buildLink is passed as the function that makes the address for each element id.
                linker.AddLinkToSelected(ApplicationInfo.VendorInfoManager.GetAppNameBimaxon(), state.SyncApi, state.Project.Id, buildLink);
            }, () => state.IsConnected, "AddLinksToSelected");
             RemoveLinksToSelected = new GenericCommand( p =>
               {
                   linker.RemoveToSelected(ApplicationInfo.VendorInfoManager.GetAppNameBimaxon(), state.SyncApi, state.Project.Id, buildLink);
               }, () => state.IsConnected, "RemoveLinksToSelected");
             
            // Captured by UploadFile and replaced there, so each run after an initialized window
            // closes that window and opens a fresh one.
            AttachDocument attachDocumentView = new AttachDocument();

            UploadFile = new GenericCommand(p =>
            {
                if (attachDocumentView.IsInitialized)
                {
                    attachDocumentView.Close();
                    attachDocumentView = new AttachDocument();
                }
             
                var viewModel = new AttachDocumenetViewModel(state.SyncApi, state.Project.Id, selector);
                // The lambda captures the variable, not the window, so it closes whichever window
                // attachDocumentView holds when Close runs.
                viewModel.Close = new GenericCommand(pp =>
                {
                    attachDocumentView.Close();
                }, "Close Attachment window");


                attachDocumentView.SizeToContent = SizeToContent.WidthAndHeight;
                attachDocumentView.DataContext = viewModel;
                // Show is modeless, so this returns at once, unlike the ShowDialog in
                // AddClassifierCommand.
                attachDocumentView.Show();

            }, () => state.IsConnected, "UploadFile");

            AddSelected = new GenericCommand(p =>
            {
                Trace.TraceInformation("Executing Command:AddSelected");
                if (SelectedClass != null && SelectedClass.IsBottom)
                {
                    var selected = selector.GetSelected();
                    var duplicates = FindDuplicatesInOtherCats(selected,
                        SelectedClass);

                    if (duplicates.Any())
                    {
                        foreach (var d in duplicates)
                        {
                            // One trace line per other class holding some of the selected ids,
                            // with how many.
                            Trace.TraceInformation("{0} duplicates found in {1} Class ", d.Item2.Length, d.Item1.Dto.Code);
                        }

                        if (MessageBox.Show(Localization.GetString("messageDoYouWantToRemoveDuplicatedElementsFromOtherCategories", "Remove duplicated elements from other categories?"),
                                Localization.GetString("labelDuplicatesFound", "Duplicates Found"),
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            // On Yes the ids are declassified in each other class first, then
                            // added here; on No nothing is added.
                            foreach (var d in duplicates)
                            {
                                RemoveElementsFromCategroy(d.Item2, d.Item1);
                            }

                            AddElementsToCategory(selected, SelectedClass);
                        }
                    }
                    else
                    {
                        Trace.TraceInformation("No dublicates found");
                        AddElementsToCategory(selected, SelectedClass);
                    }

                }
            }, () => state.IsConnected && selector.GetSelected().Length > 0, "AddSelected");

            RemoveSelected = new GenericCommand(p =>
            {
                // Unlike AddSelected, this works on any selected class, bottom or not, and always
                // asks for confirmation.
                if (SelectedClass != null)
                {
                    var selected = selector.GetSelected();

                    if (MessageBox.Show(string.Format(Localization.GetString("messageRemovingElementsFromClassQuestion", "Removing {0} elements from [{1}] Class. Are you sure?"), selected.Length, SelectedClass.Dto.Code),
                            "",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        Trace.TraceInformation("Removing {0} elements from [{1}] Class.", selected.Length, SelectedClass.Dto.Code);
                        RemoveElementsFromCategroy(selected, SelectedClass);
                    }
                }
            }, () => state.IsConnected && selector.GetSelected().Length > 0, "RemoveSelected");

            UpdateClassSelection = new GenericCommand(p =>
            {
                // Each of the two type checks sets its property when p has that type and clears it
                // otherwise.
                if (p is ClassModel newVal)
                {
                    Trace.TraceInformation("Class:{0} Selected", newVal.Dto.Code);
                    SelectedClass = newVal;

                    // When model selection is enabled, the class's AllElements are selected in the
                    // model too; only a task already faulted at the time of the check is rethrown.
                    if (state.ModelSelectionEnabled)
                    {
                        var result = selector.Select(newVal.AllElements.ToArray());
                        if (result.IsFaulted)
                            throw result.Exception;
                    }
                }
                else
                {
                    SelectedClass = null;
                }

                if (p is ClassifierTableModel newVal1)
                {
                    SelectedTable = newVal1;
                }
                else
                {
                    SelectedTable = null;
                }

            }, "UpdateClassSelection");


            ImportElementInformation = new GenericCommand(p =>
                {
                    try
                    {

                        var selected = selector.GetSelected();

                        // An empty selection ends as an info message through the catch below
                        // rather than as an error.
                        if (selected.Length == 0)
                            throw new InvalidDataException("Select some elements");

                        // Fetches the selected elements from the server with the two parameter
                        // codes passed to GetCompositeElements.
                        var concepts = state
                            .SyncApi
                            .Query<ImportDto>(
                                QueryFactory.GetCompositeElements(state.Project.Id, selected, "IDP_Product_ID", "IDT_Type_ID"))
                            .Elements;

                        // ToDictionary throws ArgumentException if two definitions share a Key.
                        var defDtos = state
                            .SyncApi
                            .Query<ImportDto>(
                                QueryFactory.GetDefitions(state.Project.Id))
                            .Definitions.ToDictionary(x => x.Key, y => y);

                        // KeyNotFoundException from the recorder is collected per element, so one
                        // failing element does not stop the rest from being recorded.
                        var errors = new List<KeyNotFoundException>(5);
                        foreach (var element in concepts)
                        {
                            try
                            {
                                recorder.Record(element.UniqueId, element.Params.ToArray(), defDtos);
                            }
                            catch (KeyNotFoundException ex)
                            {
                                errors.Add(ex);
                            }

                        }

                        if (errors.Any())
                        {
                            // {0} gets at most 20 messages and {1} the total; with 25 failures, 20
                            // messages are listed and 25 is reported. This AggregateException is
                            // not caught here, unlike InvalidDataException.
                            throw new AggregateException(string.Format(Localization.GetString("messageCompletionWithErrorsFilesNotFound",
                                    "Completed with errors.\r\n Could not find {1} Elements in the project.:\r\n{0} \r\n..."),
                                string.Join("\r\n",
                                    errors.ToArray().Select(x => x.Message).Take(20)),
                                errors.Count));
                        }
                    }
                    catch (InvalidDataException ex)
                    {
                        MessageBox.Show(ex.Message, Localization.GetString("labelInfo", "Info"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                },
                () => state.IsConnected, "ImportElementInformation");

            // Reused by SyncAll the same way attachDocumentView is reused by UploadFile.
            ClassMappingView classMappingView = new ClassMappingView();

            SyncAll = new GenericCommand(p =>
            {
                if (classMappingView.IsInitialized)
                {
                    classMappingView.Close();
                    classMappingView = new ClassMappingView();
                }
                // Definitions are queried on each run, so the mapping window sees parameters added
                // since the panel opened.
                var parameters = state
                    .SyncApi
                    .Query(
                        QueryFactory.GetDefitions(state.Project.Id))
                    .Definitions;

                var mapperViewModel = new ClassMappingViewModel(
                    state,
                    parameters,
                    dtoToModelMapper, state.Classifiers,
                    state.SyncApi,
                    mapper,
                    state.MapBehaviour);
                mapperViewModel.Close = new GenericCommand(pp =>
                {
                    classMappingView.Close();
                }, "Close Mapping window");

                classMappingView.SizeToContent = SizeToContent.Width;
                classMappingView.DataContext = mapperViewModel;
                classMappingView.Show();

            }, () => state.IsConnected, "SyncAll");

            // The window is modal, so the command returns only after Ok, Cancel or the user closes
            // it.
            AddClassifierCommand = new GenericCommand(p =>
            {
                var addClassifierView = new Views.AddClassifierTable();
                var viewModel = new AddClassifierViewModel(state.ClassifierApi, state.Classifiers);
                addClassifierView.DataContext = viewModel;

                viewModel.Ok = new GenericCommand(pp =>
                {
                    // The chosen table's classes are fetched again here, separately from the
                    // preview built when SelectedTable changes.
                    var dto = Extentions.GetClassTableDTO(
                        viewModel.SelectedSystem,
                        viewModel.SelectedTable,
                        state.ClassifierApi.GetClasses(viewModel.SelectedTable));


                    // RemoveClassifier sends the same import type with Action "delete".
                    state.SyncApi.Import(new ImportDto
                    {
                        ImportType = "classification_table",
                        Project = state.Project.Id,
                        ClassTable = dto
                    });

                    // The table list is reloaded and state.Classifiers replaced with a new
                    // collection rather than appended to, so every table, the new one included,
                    // carries server ids and classes nested by NestFlatClasses.
                    var classifiers = state
                        .SyncApi
                        .Query<List<ClassificationTablesDto>>(QueryFactory.GetClassificationSystems(state.Project.Id));

                    state.Classifiers =
                        new ObservableCollection<ClassifierTableModel>(classifiers
                            .Select(x => new ClassifierTableModel
                            {
                                ID = x.CassifierID,
                                TableName = x.TableName,
                                SystemId = x.SystemId,
                                TableId = x.TableId,
                                SystemName = x.SystemName,
                                Classes = x.CassifierID.NestFlatClasses(x.Classes)
                            }));

                    addClassifierView.Close();
                }, "Ok");

                viewModel.Cancel = new GenericCommand(pp =>
                {
                    addClassifierView.Close();
                }, "Cancel");

                // Each change of SelectedTable rebuilds the preview JSON, which fetches that
                // table's classes from the classifier API.
                viewModel.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "SelectedTable")
                        viewModel.JSON = _serializer.Serialize(Extentions.GetClassTableDTO(
                                       viewModel.SelectedSystem,
                                       viewModel.SelectedTable,
                                       state.ClassifierApi.GetClasses(viewModel.SelectedTable)));
                };

                addClassifierView.SizeToContent = SizeToContent.WidthAndHeight;
                addClassifierView.ShowDialog();
            }, () => state.IsConnected, "AddClassifierCommand");

            RemoveClassifier = new GenericCommand(p =>
            {
                // A table can be deleted only when its bottom classes hold no elements in total;
                // counts 0, 3 and 0 sum to 3 and block removal.
                if(SelectedTable.BottomClasses.Sum(x=>x.ElementCount)>0)
                    MessageBox.Show(string.Format(Localization.GetString("messageForRemoveTreeRemoveAllElementsFromTree", "You must remove all elements from {0} tree, before it can be removed"), _selectedTable.TableName),
                        Localization.GetString("labelRemoveTree", "Remove Tree"));
                else
                {
                    state.SyncApi.Import(new ImportDto()
                    {
                        ImportType = "classification_table",
                        Project = state.Project.Id,
                        ClassTable = new ImportClassificationTableDto()
                        {
                            Id = SelectedTable.ID,
                            Action = "delete"
                        }
                    });

                    // Removed locally after the delete import returns; if Import throws, the local
                    // list keeps the table.
                    state.Classifiers.Remove(SelectedTable);
                }
            }, () => SelectedTable != null && state.IsConnected,"Delete Classification table");
        }

        
        /// <summary>
        /// Unlike the other properties here, the setter notifies even when the value is unchanged.
        /// </summary>
        public ClassifierTableModel SelectedTable
        {
            get => _selectedTable;
            set
            {
                _selectedTable = value;
                OnPropertyChanged();
            }
        }

        public ICommand RemoveLinksToSelected { get; set; }
        public ICommand AddLinksToSelected { get; set; }
        public ICommand AddClassifierCommand { get; set; }

        /// <summary>
        /// Encodes as UTF-8 before Base64, so non-ASCII text survives; "ab" gives "YWI=".
        /// </summary>
        public static string ToBase64String(string source)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(source));
        }

        /// <summary>
        /// The serialized project and element ids, Base64-encoded, follow "element.html#"; no
        /// separator is added, so the server's app value is used as a prefix exactly as stored.
        /// </summary>
        private string buildLink(string element)
        {
            var encodedStr = ToBase64String(_serializer.Serialize(new ElementUrlJson
            {
                element_id = element,
                project_id = state.Project.Id
            }));
            return $"{state.CurrentServer.app}element.html#{encodedStr}";
        }

        private void AddElementsToCategory(string[] elements, ClassModel category)
        {
            // Server first: if ImportInBatches throws, ElementGuids and ElementCount are left
            // unchanged.
            ImportInBatches(elements, category, QueryFactory.ClassifyElements,
                Localization.GetString("messageElementsAdditionToForBatchFailed", "Add Elements {0} to [{1}] for batch {2} failed."));
             // The filter runs fully in ToList before any add, so ids already in ElementGuids are
             // skipped, but an id given twice in elements is added twice.
             elements.Where(x => !category.ElementGuids.Contains(x)).ToList().ForEach(x => category.ElementGuids.Add(x));

            // Raises ElementCount on the class so bound views re-read it after ElementGuids
            // changed.
            category.OnPropertyChanged(nameof(ClassModel.ElementCount));
        }

        /// <summary>
        /// The mirror of AddElementsToCategory: the elements are taken out of the class on the
        /// server, then out of its ElementGuids.
        /// </summary>
        private void RemoveElementsFromCategroy(string[] elements, ClassModel category)
        {
            ImportInBatches(elements, category, QueryFactory.DeclassifyElements,
                Localization.GetString("messageElementsRemovalFromForBatchFailed", "Remove Elements {0} from [{1}] for batch {2} failed."));
            elements.ToList().ForEach(x => category.ElementGuids.Remove(x));

            category.OnPropertyChanged(nameof(ClassModel.ElementCount));
        }

        /// <summary>
        /// Sends elements in slices of 500, each as its own import built by command from the
        /// project, the class's table id and code, and the slice. A failed slice is recorded and
        /// the loop goes on, so later slices are still sent. For example 1,201 ids give slices
        /// 0–499, 500–999 and 1000–1200, three calls with currentCount 0, 1 and 2; an empty array
        /// sends nothing.
        /// </summary>
        private void ImportInBatches(string[] elements, ClassModel category, Func<string, string, string, string[], ImportDto> command, string failedMessage)
        {
            int batchSize = 500;
            var currentCount = 0;
            List<Exception> errors = new List<Exception>();
            while(currentCount*batchSize<elements.Length)
            {
                try
                {
                    var batch = elements.Skip(currentCount * batchSize).Take(batchSize).ToArray();
                    var importDto = command(
                        state.Project.Id,
                        category.TableId,
                        category.Dto.Code,
                        batch
                    );
                    var result = state.SyncApi.Import(importDto);
                    Console.WriteLine(result);
                }
                catch (Exception ex)
                {
                    // The message gets batchSize, the class code and the slice index as {0}, {1}
                    // and {2}, and wraps the original exception.
                    errors.Add(new Exception(string.Format(failedMessage, batchSize, category.Dto.Code, currentCount), ex));
                }
                currentCount++;
            }

             // If any batch failed, the caller changes no elements locally, even those from
             // batches that succeeded.
             if(errors.Any()) throw new AggregateException(errors);
        }

        /// <summary>
        /// An iterator, so nothing runs until enumerated and each enumeration searches again.
        /// Classes are told apart by Dto.Code, so a class in another table with the same code as
        /// notMe is skipped; every other flat class yields one tuple if it shares at least one id
        /// with selected.
        /// </summary>
        IEnumerable<Tuple<ClassModel, string[]>> FindDuplicatesInOtherCats(string[] selected, ClassModel notMe)
        {
            foreach (var ElementClass in state.Classifiers.SelectMany(x => x.FlatClasses).Where(x => x.Dto.Code != notMe.Dto.Code))
            {
                // Intersect yields each shared id once, even if ElementGuids or selected repeats
                // it.
                var dublicates = ElementClass.ElementGuids.Intersect(selected).ToArray();

                if (dublicates.Length > 0)
                    yield return new Tuple<ClassModel, string[]>(ElementClass, dublicates);
            }
        }

        public ClassModel SelectedClass
        {
            get { return _selectedClass; }
            set
            {
                // Equals skips the notification when the same class is selected again.
                if (Equals(value, _selectedClass))
                    return;

                _selectedClass = value;
                OnPropertyChanged();
            }
        }


        public ICommand SyncAll { get; set; }
        public ICommand ClearAll { get; set; }
        public ICommand ClearSelected { get; set; }
        public ICommand AddSelected { get; set; }

        public ICommand ResetSelected { get; set; }

        public ICommand RemoveSelected { get; set; }
        public ICommand UpdateClassSelection { get; set; }
        public GenericCommand ImportElementInformation { get; private set; }
        public GenericCommand RemoveClassifier { get; private set; }
    }
}

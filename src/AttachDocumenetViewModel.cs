/*
 * Lets the user pick a local file, upload it through the sync API, and write the returned address
 * into one attachment-type parameter on every element the selector reports as selected. The
 * constructor loads the project's definitions once and keeps only those whose DataType is
 * "attachment" as the choices for SelectedParam. Browse fills URL from a file dialog. Upload
 * requires a chosen parameter and a URL naming an existing file, then replaces URL with the
 * uploaded file's url before building the import, so the stored value is the server address and
 * not the local path. Close is left for the creating code to assign.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Localization = Tallenex.Pelvodor.Mui.Localization;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Utils;
using Microsoft.Win32;

namespace Tallenex.InfiniSync.Core
{
    public class AttachDocumenetViewModel: ChangingModel
    {
        /// <summary>
        /// Holds the local path from Browse or typing, and after a successful upload the url the
        /// server returned.
        /// </summary>
        private string _url;
        private DefinitionModel _selectedParam;
        private DefinitionModel[] _attachmentParams;

        public string URL
        {
            get { return _url; }
            set
            {
                if (value == _url)
                    return;

                _url = value;
                OnPropertyChanged();
            }
        }

        public ICommand Browse { get; set; }


        public ICommand Upload { get; set; }

        public DefinitionModel[] AttachmentParams
        {
            get { return _attachmentParams; }
            set
            {
                // Equals on arrays compares references, so assigning a new array with the same
                // content still raises a change notification.
                if (Equals(value, _attachmentParams))
                    return;

                _attachmentParams = value;
                OnPropertyChanged();
            }
        }


        public DefinitionModel SelectedParam
        {
            get { return _selectedParam; }
            set
            {
                if (Equals(value, _selectedParam))
                    return;

                _selectedParam = value;
                OnPropertyChanged();
            }
        }

        public ICommand Close { get; set; }

        /// <summary>
        /// The definitions query runs synchronously during construction, so an exception from it
        /// propagates to whoever creates the view model.
        /// </summary>
        public AttachDocumenetViewModel(ICqrsInterface api, string project, ISimpleSelector selector)
        {
            AttachmentParams =
                api
                    .Query(QueryFactory.GetDefitions(project))
                    .Definitions
                    .Where(x => x.DataType == "attachment")
                    .Select(x => new DefinitionModel { Name = x.Name, Key = x.Key, Code = x.Code })
                    .ToArray();

            Browse = new GenericCommand(o =>
            {
                var openFileDialog = new OpenFileDialog();
                // The dialog's return value is not read, so URL takes whatever FileName holds
                // after the dialog closes, whether or not a file was chosen.
                openFileDialog.ShowDialog();
                URL = openFileDialog.FileName;
            }, "Browse");

            Upload = new GenericCommand(o =>
            {
                // Nothing is uploaded until a parameter is chosen to hold the file's address.
                if (SelectedParam == null)
                {
                    MessageBox.Show(Localization.GetString("messageSelectAttachmentParameter", "Select the parameter to attach the file to."), Localization.GetString("labelAttachFiles", "Attach files"), MessageBoxButton.OK);
                    return;
                }

                // Waits synchronously for the selector's task; each returned id becomes one
                // element in the import, and its Length is the count shown afterwards.
                var selected = selector.GetSelectedAsync().Result;
                if (System.IO.File.Exists(URL))
                {
                    var file = api.UploadFile(URL);
                    // After this, a second Upload without Browse tests File.Exists on the server
                    // url, which fails unless it is also a local path, and shows the
                    // does-not-exist message.
                    URL = file.url;
                    // For example, three selected ids give three elements in one import call, each
                    // carrying a single parameter with SelectedParam's key and code and the
                    // uploaded url as its value.
                    var importDto = api.Import(new ImportDto
                    {
                        Project = project,
                        Elements = selected.Select(x => new SyncElementDto
                        {
                            UniqueId = x,
                            Params =  new []{new ParamDto
                            {
                                Name = SelectedParam.Name,
                                Key = _selectedParam.Key,
                                FullCode = _selectedParam.Code,
                                Value = URL
                            }}
                        })
                        .ToArray()
                    });
                    
                    MessageBox.Show(string.Format(Localization.GetString("messageFileAttachedToSelectedElements", "File attached to {0} selected elements"), selected.Length), Localization.GetString("labelAttachFiles", "Attach files"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show(string.Format(Localization.GetString("messageFileAtDoesNotExist", "File at \"{0}\" does not exist."), URL), Localization.GetString("labelAttachFiles", "Attach files"), MessageBoxButton.OK);
                }
            }, "Upload");
        }
    }
}

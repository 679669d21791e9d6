using System;
using System.Collections.ObjectModel;
using Tallenex.InfiniBim.SyncApi;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Interfaces;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// What the calling plug-in fills after login and hands to the view models: the chosen server
    /// and project, the clients, and the project's classification tables and system types.
    /// </summary>
    public class SyncState : ChangingModel
    {
        private ObservableCollection<ClassifierTableModel> _classifiers;

        public ModelDto Project { get; set; }
        public AppPlatform Platform { get; set; }
        public ServerDTO CurrentServer { get; set; }
        public ICqrsInterface SyncApi { get; set; }
        public InfiniBim.ClassifierAPI.Api ClassifierApi { get; set; }

        /// <summary>
        /// Replaced whole when a table is added, so the change is announced.
        /// </summary>
        public ObservableCollection<ClassifierTableModel> Classifiers
        {
            get => _classifiers;
            set
            {
                if (Equals(value, _classifiers))
                    return;
                _classifiers = value;
                OnPropertyChanged(nameof(Classifiers));
            }
        }

        public ObservableCollection<SystemTypeDto> SystemTypes { get; set; }
        public IMappingBehaviour MapBehaviour { get; set; }
        public bool IsConnected { get; set; }
        public bool ModelSelectionEnabled { get; set; }
        public bool ModelInstaZoomEnabled { get; set; }

        /// <summary>
        /// Handle of the host's main window, the owner of the dialogs.
        /// </summary>
        public IntPtr RootWindow { get; set; }
    }
}

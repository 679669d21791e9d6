using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Tallenex.InfiniBim.ClassifierAPI;
using Tallenex.InfiniBim.ClassifierAPI.DTO;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.ViewModels
{
    /// <summary>
    /// Backs the window that adds a classification table from the catalogue. Ok and Cancel are
    /// assigned by the code that opens the window, which also fills JSON when SelectedTable changes.
    /// </summary>
    public class AddClassifierViewModel : ChangingModel
    {
        private readonly Api _api;
        private readonly ObservableCollection<ClassifierTableModel> _existing;
        private ClassifierDto _selectedSystem;
        private TableDto[] _tables;
        private TableDto _selectedTable;
        private string _json;

        public AddClassifierViewModel(Api api, ObservableCollection<ClassifierTableModel> existing)
        {
            _api = api;
            _existing = existing;
            Systems = api.GetClassifiers(null);
        }

        public ClassifierDto[] Systems { get; private set; }

        /// <summary>
        /// Choosing a system lists its tables, less those the project already has.
        /// </summary>
        public ClassifierDto SelectedSystem
        {
            get => _selectedSystem;
            set
            {
                if (Equals(value, _selectedSystem)) return;
                _selectedSystem = value;
                OnPropertyChanged(nameof(SelectedSystem));
                Tables = _api.GetTables(value)
                    .Where(t => !_existing.Any(x => x.SystemId == value.Id && x.TableId == t.Id))
                    .ToArray();
            }
        }

        public TableDto[] Tables
        {
            get => _tables;
            set
            {
                if (Equals(value, _tables)) return;
                _tables = value;
                OnPropertyChanged(nameof(Tables));
            }
        }

        public TableDto SelectedTable
        {
            get => _selectedTable;
            set
            {
                if (Equals(value, _selectedTable)) return;
                _selectedTable = value;
                OnPropertyChanged(nameof(SelectedTable));
            }
        }

        /// <summary>
        /// Preview of the table as it will be imported.
        /// </summary>
        public string JSON
        {
            get => _json;
            set
            {
                if (value == _json) return;
                _json = value;
                OnPropertyChanged(nameof(JSON));
            }
        }

        public ICommand Ok { get; set; }
        public ICommand Cancel { get; set; }
    }
}

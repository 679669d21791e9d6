/*
 * Holds the choices for editing a system element: the available tables, the chosen table, its
 * classes and the chosen class. Choosing a table rebuilds Classes from that table's flat class
 * list. The chosen class is stored separately and is not reset when the table changes. SaveSystem
 * and Cancel are left for the creator to assign.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core
{
    public class MetaSystemViewModel : ChangingModel
    {
        private ClassifierTableModel _selectedTable;
        private ClassModel _selectedClass;
        private ObservableCollection<ClassModel> _classes;

        /// <summary>
        /// Starts a new element built from the optional parent, while the other constructor edits
        /// an existing element instead.
        /// </summary>
        public MetaSystemViewModel(IEnumerable<ClassifierTableModel> tables, SysElementModel parent = null)
        {
            SysElement = new SysElementModel(parent);
            Tables = new ObservableCollection<ClassifierTableModel>(tables);
        }

        public MetaSystemViewModel(SysElementModel s, IEnumerable<ClassifierTableModel> tables)
        {
            SysElement = s;
            Tables = new ObservableCollection<ClassifierTableModel>(tables);
        }

        public ObservableCollection<ClassifierTableModel> Tables { get; set; }

        public ClassifierTableModel SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                if (Equals(value, _selectedTable)) return;
                _selectedTable = value;
                OnPropertyChanged("SelectedTable");
                // Uses the value just stored, and each new table gets a fresh collection rather
                // than a refill of the old one.
                Classes = new ObservableCollection<ClassModel>(SelectedTable.FlatClasses);
            }
        }
        public ObservableCollection<ClassModel> Classes
        {
            get { return _classes; }
            set
            {
                if (Equals(value, _classes)) return;
                _classes = value;
                OnPropertyChanged("Classes");
            }
        }

        public ClassModel SelectedClass
        {
            get { return _selectedClass; }
            set
            {
                if (Equals(value, _selectedClass)) return;
                _selectedClass = value;
                OnPropertyChanged("SelectedClass");
            }
        }

        public SysElementModel SysElement { get; set; }

        public ICommand SaveSystem { get; set; }

        public ICommand Cancel { get; set; }
    }
}

/*
 * Drives a form for a new parameter by letting the user pick a classifier, one of its tables, and
 * a class from that table. Choosing a classifier re-announces Tables, which queries the API on
 * every read. Choosing a table fetches its class tree, flattens it and wraps it in a filtered
 * view. Changing FilterString refreshes that view, matching the text against each class's title or
 * full code while ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Tallenex.InfiniBim.ClassifierAPI;
using Tallenex.InfiniBim.ClassifierAPI.DTO;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core
{
    public class NewParameterViewModel : ChangingModel
    {
        private Api _api;
        private ClassDto[] _classes;
        private TableDto[] _classifierTables;
        private string _filter;
        private ClassDto _selectedClass;
        private ClassifierDto _selectedClassifier;
        private TableDto _selectedTable;
        private string _parameterName;
        private string _propertyCode;
        private ListCollectionView _filteredClasses;
        private string _parameterCode;

        public NewParameterViewModel(Api api)
        {
            _api = api;
            // Order matters here. The classifier must be chosen before Tables is read, and a table
            // must be chosen before FilterString is set, because the filter setter refreshes
            // FilteredClasses, which exists only once a table is selected. First() throws if the
            // API returns no classifiers or no tables.
            Classifiers = api.GetClassifiers(null);
            SelectedClassifier = Classifiers.First();
            SelectedTable = Tables.First();
            // The backing field starts null, so assigning an empty string still runs the setter
            // and refreshes the new view.
            FilterString = string.Empty;

            UpdateClassSelection = new GenericCommand(p =>
            {
                var c = p as ClassDto;
                // Parameters that are not class objects leave the current selection unchanged.
                if (c != null) SelectedClass = c;
            }, "UpdateClassSelection");

            RefreshSearch = new GenericCommand(p =>
            {
                FilterString = p.ToString();
            }, "RefreshSearch");
        }

        public ICommand UpdateClassSelection { get; set; }
        public ICommand RefreshSearch { get; set; }

        public string FilterString
        {
            // A null filter reads as empty, and an empty filter matches every class because any
            // string contains the empty string.
            get { if (_filter == null) return string.Empty;
                    return _filter;
            }
            set
            {
                if (value == _filter) return;
                _filter = value;
                OnPropertyChanged("FilterString");
                FilteredClasses.Refresh();
            }
        }

        public ClassifierDto[] Classifiers { get; set; }

        public ClassifierDto SelectedClassifier
        {
            get { return _selectedClassifier; }
            set
            {
                if (Equals(value, _selectedClassifier)) return;
                _selectedClassifier = value;
                OnPropertyChanged("SelectedClassifier");
                OnPropertyChanged("Tables");
            }
        }

        /// <summary>
        /// Not cached: each read calls the API again, including each time a binding reacts to the
        /// Tables notice.
        /// </summary>
        public TableDto[] Tables => _api.GetTables(_selectedClassifier);

        public string ParameterName
        {
            get { return _parameterName; }
            set
            {
                if (value == _parameterName) return;
                _parameterName = value;
                OnPropertyChanged("ParameterName");
            }
        }

        public string ParameterCode
        {
            get { return _parameterCode; }
            set
            {
                if (value == _parameterCode) return;
                _parameterCode = value;
                OnPropertyChanged("ParameterCode");
            }
        }

        public TableDto SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                if (Equals(value, _selectedTable)) return;
                _selectedTable = value;
                OnPropertyChanged("SelectedTable");
                OnPropertyChanged("Classes");
                // A null table leaves the previous classes and filtered view in place.
                if (value != null)
                {
                    Classes = _api.GetClasses(_selectedTable);

                    FilteredClasses = new ListCollectionView(FlattenClasses(Classes).ToList());

                    // For example, the filter "wal" matches a class titled "Wall" or one whose
                    // full code holds "WAL", since both sides are lowered first.
                    FilteredClasses.Filter = o =>
                    {
                        var classDto = o as ClassDto;
                        return classDto.Title.ToLowerInvariant().Contains(FilterString.ToLowerInvariant())||classDto.FullCode.ToLowerInvariant().Contains(FilterString.ToLowerInvariant());
                    };
                }
            }
        }

        public ClassDto[] Classes
        {
            get { return _classes; }
            set
            {
                if (Equals(value, _classes)) return;
                _classes = value;
                OnPropertyChanged("Classes");
            }
        }

        public ClassDto SelectedClass
        {
            get { return _selectedClass; }
            set
            {
                if (Equals(value, _selectedClass)) return;
                _selectedClass = value;
                OnPropertyChanged("SelectedClass");
            }
        }

        public ListCollectionView FilteredClasses
        {
            get { return _filteredClasses; }
            set
            {
                if (Equals(value, _filteredClasses)) return;
                _filteredClasses = value;
                OnPropertyChanged("FilteredClasses");
            }
        }

        /// <summary>
        /// Walks the tree depth first, yielding each class before its children, so a root A with
        /// children B (which holds C) and D yields A, B, C, D.
        /// </summary>
        private IEnumerable<ClassDto> FlattenClasses(IEnumerable<ClassDto> source)
        {
            foreach (ClassDto classDto in source)
            {
                yield return classDto;

                var children = FlattenClasses(classDto.Children);
                foreach (var child in children)
                {
                    yield return child;
                }
            }
        }
    }
}

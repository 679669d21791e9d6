/*
 * Wraps a set of mapping models in an observable collection for binding; replacing the whole
 * collection through the property raises a change notice, while adds and removes are reported by
 * the collection itself.
 */
using System.Collections.ObjectModel;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core
{
    public class CategoryMapModel : ChangingModel
    {
        private ObservableCollection<MappingModel> _mappingCollection;

        public CategoryMapModel(System.Collections.Generic.IEnumerable<MappingModel> models)
        {
            _mappingCollection = new ObservableCollection<MappingModel>(models);
        }

        public ObservableCollection<MappingModel> MappingCollection
        {
            get { return _mappingCollection; }
            set
            {
                if (Equals(value, _mappingCollection)) return;
                _mappingCollection = value;
                OnPropertyChanged("MappingCollection");
            }
        }
    }
}

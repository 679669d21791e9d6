/*
 * Models a tree of system elements with links back to their parents, where equality and hashing
 * use only Id. Each node watches its own SubElements collection and, on any change, raises count
 * notices on itself and on its direct parent. AllElements walks the subtree depth-first and yields
 * every descendant's Id before the node's own, so RecursiveElementCount includes the node itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Models
{
    public class SysElementModel : ChangingModel
    {
        private string _productName;
        private string _productId;
        private string _id;

        private ObservableCollection<SysElementModel> _subElements;
        private string[] _elements;
        public SysElementModel Parent;

        /// <summary>
        /// A node with a null Id hashes to 0. Because Equals compares only Id, distinct nodes with
        /// the same Id are treated as equal by hashed sets and by lookups such as Contains.
        /// </summary>
        public override int GetHashCode()
        {
            return _id?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj)
        {
            var other = obj as SysElementModel;
            if (other == null)
                return false;
            return other.Id == this.Id;
        }

        public SysElementModel(SysElementModel parent = null)
        {
            Parent = parent;
            SubElements = new ObservableCollection<SysElementModel>();
            SubElements.CollectionChanged += SubElements_CollectionChanged;
        }

        private void SubElements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ElementCount));
            OnPropertyChanged(nameof(RecursiveElementCount));
            // Only the direct parent is notified; grandparents get no notice from this change.
            if (Parent != null)
            {
                Parent.OnPropertyChanged(nameof(ElementCount));
                Parent.OnPropertyChanged(nameof(RecursiveElementCount));
            }
        }

        public string ProductName
        {
            get => _productName;
            set
            {
                if (value == _productName) return;
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        public string Id
        {
            get => _id;
            set
            {
                if (value == _id) return;
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string ProductID
        {
            get => _productId;
            set
            {
                if (value == _productId) return;
                _productId = value;
                OnPropertyChanged(nameof(ProductID));
            }
        }

        public string IsoCategory { get; set; }

        public ObservableCollection<SysElementModel> SubElements
        {
            get => _subElements;
            set
            {
                // This compares collections by reference, so only assigning the very same instance
                // is ignored.
                if (Equals(value, _subElements))
                {
                    return;
                }

                _subElements = value;
                SubElements.CollectionChanged += SubElements_CollectionChanged;
                OnPropertyChanged("SubElements");
                OnPropertyChanged("RecursiveElementCount");
            }
        }

        public int RecursiveElementCount
        {
            get
            {
                // Counts the node plus all its descendants: a node with two leaf children gives 3,
                // while ElementCount gives 2.
                return AllElements.Count();
            }
        }

        public int ElementCount
        {
            get { return SubElements.Count; }
        }

        public string[] SubElementIds
        {
            get { return SubElements.Select(x => x.Id).ToArray(); }
        }

        public IEnumerable<string> AllElements
        {
            get
            {
                // Each level of recursion nests one more iterator, and every enumeration walks the
                // whole subtree again.
                foreach (var element in SubElements.SelectMany(x => x.AllElements))
                {
                    yield return element;
                }

                yield return Id;
            }
        }
        
        public bool IsBottom => SubElements.Count == 0;
    }
}

/*
 * Holds one node of a classification tree whose leaves carry element GUIDs and whose inner nodes
 * derive their counts and element lists from their children. A leaf's ElementGuids collection
 * raises change notices for AllElements and ElementCount when items are added or removed. The
 * constructor hooks each child's PropertyChanged so that a child being given a new ElementGuids
 * collection re-notifies the parent. Only leaves accept a new ElementGuids collection, and
 * FlatClasses returns the leaves beneath a node.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Models
{
    public class ClassModel : ChangingModel
    {
        private ObservableCollection<string> elementGuids;
        public readonly string TableId;

        public FlatClassDto Dto { get; set; }

        /// <summary>
        /// SubModels is copied from the given sequence, and only the children present at
        /// construction get the change handler.
        /// </summary>
        public ClassModel(int lvl, string tableId, IEnumerable<ClassModel> subModels)
        {
            SubModels = new ObservableCollection<ClassModel>(subModels);
            foreach (var model in SubModels)
            {
                model.PropertyChanged += (sender, args) =>
                {
                    // Only a child's assignment of a whole new ElementGuids collection is relayed
                    // here, and the parent raises its derived properties rather than ElementGuids
                    // itself.
                    if (args.PropertyName == nameof(ElementGuids))
                    {
                        OnPropertyChanged(nameof(AllElements));
                        OnPropertyChanged(nameof(ElementCount));
                    }
                };
            }
            TableId = tableId;
            TreeDepth = lvl;
        }

        public ObservableCollection<string> ElementGuids
        {
            get
            {
                // Created on first read, so the getter never returns null, and watched like an
                // assigned collection.
                if (elementGuids == null)
                {
                    elementGuids = new ObservableCollection<string>();
                    elementGuids.CollectionChanged += (sender, args) =>
                    {
                        OnPropertyChanged(nameof(AllElements));
                        OnPropertyChanged(nameof(ElementCount));
                    };
                }
                return elementGuids;
            }
            set
            {
                if (Equals(value, elementGuids))
                    return;

                // Inner nodes ignore assignment because their elements come from SubModels, though
                // the getter still creates an empty collection for them on first read.
                if (!IsBottom)
                    return;

                elementGuids = value;
                // The assigned collection is watched so later adds and removes refresh the derived
                // properties, just like the collection the getter creates.
                value.CollectionChanged += (sender, args) =>
                {
                    OnPropertyChanged(nameof(AllElements));
                    OnPropertyChanged(nameof(ElementCount));
                };
                OnPropertyChanged(nameof(ElementGuids));
            }
        }

        public int ElementCount
        {
            get
            {
                if (IsBottom)
                    return ElementGuids.Count;
                // Inner nodes sum recursively down to the leaves: children holding 3 and 2 GUIDs
                // give 5.
                return SubModels.Sum(x => x.ElementCount);
            }
        }

        public IEnumerable<string> AllElements
        {
            get
            {
                if (IsBottom)
                    return ElementGuids;
                // Concatenates leaf GUIDs in child order and is evaluated lazily on each
                // enumeration, keeping duplicates that appear in more than one leaf.
                return SubModels.SelectMany(x => x.AllElements);
            }
        }

        private int TreeDepth { get; set; }

        public bool IsBottom => SubModels == null || SubModels.Count == 0;

        public IEnumerable<ClassModel> FlatClasses
        {
            get
            {
                if (IsBottom)
                    return new ClassModel[] {this};
                // Inner nodes never include themselves: a node with two leaf children returns just
                // those two leaves.
                return SubModels.SelectMany(x => x.FlatClasses);
            }
        }

        public ObservableCollection<ClassModel> SubModels { get; private set; }
    }
}

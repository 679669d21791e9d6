/*
 * Describes one classifier table and exposes its class tree flattened down to the leaf classes.
 */
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Tallenex.InfiniSync.Core.Models
{
    public class ClassifierTableModel : ChangingModel
    {
        public string ID { get; set; }
        public string TableName { get; set; }
        public string SystemName { get; set; }
        public int SystemId { get; set; }
        public int TableId { get; set; }

        public ObservableCollection<ClassModel> Classes { get; set; }

        /// <summary>
        /// FlatClasses on each class already yields only leaves, so BottomClasses drops nothing.
        /// Both throw on enumeration when Classes is null.
        /// </summary>
        public IEnumerable<ClassModel> FlatClasses => Classes.SelectMany(x => x.FlatClasses);
        
        public IEnumerable<ClassModel> BottomClasses => FlatClasses.Where(x => x.IsBottom);
    }
}

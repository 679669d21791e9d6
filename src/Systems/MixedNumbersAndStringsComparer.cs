/*
 * Orders system elements by ProductID using the natural-order string comparison from the utils. A
 * single AlphanumComparatorFast is created per comparer and reused for every comparison.
 */
using System.Collections.Generic;
using Tallenex.InfiniSync.Core.Models;
using Tallenex.InfiniSync.Core.Utils;

namespace Tallenex.InfiniSync.Core.Systems
{
    public class MixedNumbersAndStringsComparer : IComparer<SysElementModel>
    {
        private AlphanumComparatorFast _comp;

        public MixedNumbersAndStringsComparer()
        {
            _comp = new AlphanumComparatorFast();
        }

        /// <summary>
        /// Only ProductID is compared, so elements with different Ids but the same ProductID sort
        /// as equal.
        /// </summary>
        public int Compare(SysElementModel x, SysElementModel y)
        {
            return _comp.Compare(x.ProductID, y.ProductID);
        }
    }
}

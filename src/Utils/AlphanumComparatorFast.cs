using System.Collections.Generic;

namespace Tallenex.InfiniSync.Core.Utils
{
    /// <summary>
    /// Compares strings run by run: runs of digits by their value and the other runs as text, so
    /// "S2" comes before "S10".
    /// </summary>
    public class AlphanumComparatorFast : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
                return string.CompareOrdinal(x, y);

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                var runX = NextRun(x, ref i);
                var runY = NextRun(y, ref j);
                int result;
                if (char.IsDigit(runX[0]) && char.IsDigit(runY[0]))
                {
                    // The longer number without leading zeros is the larger one.
                    var valueX = runX.TrimStart('0');
                    var valueY = runY.TrimStart('0');
                    result = valueX.Length != valueY.Length
                        ? valueX.Length.CompareTo(valueY.Length)
                        : string.CompareOrdinal(valueX, valueY);
                }
                else
                {
                    result = string.CompareOrdinal(runX, runY);
                }

                if (result != 0)
                    return result;
            }

            // Equal so far: the string with runs left over comes last.
            return (x.Length - i).CompareTo(y.Length - j);
        }

        private static string NextRun(string text, ref int index)
        {
            var start = index;
            var digits = char.IsDigit(text[index]);
            while (index < text.Length && char.IsDigit(text[index]) == digits)
                index++;
            return text.Substring(start, index - start);
        }
    }
}

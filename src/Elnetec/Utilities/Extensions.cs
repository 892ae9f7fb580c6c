/*
 * Small collection helpers: an indexed read with a fallback value, and a lazy generator of
 * combinations in index order.
 */
using System.Collections.Generic;

namespace Elnetec.Utilities
{
    public static class Extensions
    {
        public static T GetValueOrDefault<T>(this T[] array, int index, T defaultValue)
        {
            // An index at or beyond the end returns defaultValue instead of throwing.
            return array.Length > index ? array[index] : defaultValue;
        }

        public static IEnumerable<IList<T>> GetCombinations<T>(this IList<T> array, int count)
        {
            if (count < 0 || count > array.Count) yield break;

            // Every combination yielded is this same array, overwritten as enumeration goes on, so
            // callers must copy it before moving to the next one.
            var res = new T[count];
            foreach (var combination in FillInCombinations(array, res, 0, 0))
                yield return combination;
        }

        static IEnumerable<IList<T>> FillInCombinations<T>(IList<T> array, T[] res, 
            int fillIndex, int startIndex)
        {
            var count = res.Length - fillIndex;
            if (count == 0)
            {
                yield return res;
            }
            else if (startIndex > array.Count - count)
            {
                yield return res;
            }
            else
            {
                // For [a,b,c] and a count of 2 this yields (a,b), (a,c), (b,c). An out-of-range
                // count yields nothing, and a count of 0 yields one empty list.
                for (int i = startIndex; i < (array.Count - count + 1); ++i)
                {
                    res[fillIndex] = array[i];
                    foreach (var combination in FillInCombinations(array, res, fillIndex + 1, i + 1))
                        yield return combination;
                }
            }
        }
    }
}

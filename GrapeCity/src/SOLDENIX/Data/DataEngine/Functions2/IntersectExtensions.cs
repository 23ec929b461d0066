/*
 * Finds the elements whose integer key appears in both of two lists, where both lists are sorted
 * ascending by that key. When the list sizes differ by more than 100, each element of the shorter
 * list is binary-searched in the longer one; otherwise both are walked together in a merge. Either
 * way each shared key is produced once, and a comparer built from the key function drives the
 * binary search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Collections;

namespace GrapeCity.Data.DataEngine.Functions2
{
    static class IntersectExtensions
    {

        /// <summary>
        /// Intersect two read-only lists by specified sorted integer values.
        /// </summary>
        public static IEnumerable<T> Intersect<T>(
            this GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> first,
            GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> second,
            Func<T, int> indexSelector)
        {
            // An empty list on either side means no shared keys.
            if (first.Count == 0 || second.Count == 0) { return Enumerable.Empty<T>(); }

            //Binary search or linear search?
            if (Math.Abs(first.Count - second.Count) > 100)
            {
                // For example, sizes 10 and 500 differ by 490, so the shorter list is searched
                // into the longer one instead of walking all 510 elements.
                return first.BinarySearchIntersect(second, indexSelector);
            }
            return first.LinearlyIntersect(second, indexSelector);
        }

        /// <summary>
        /// Advances whichever side has the smaller key and yields from the first list on a match.
        /// Keys 1,2,2,5 against 2,2,5 yield the first 2 and 5; the second 2 matches but equals the
        /// last yielded key.
        /// </summary>
        private static IEnumerable<T> LinearlyIntersect<T>(
            this GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> first,
            GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> second,
            Func<T, int> indexSelector)
        {
            for (int i = 0, j = 0, originalValue = 0, count = 0; i < first.Count && j < second.Count;)
            {
                var x = first[i];
                var y = second[j];
                var ix = indexSelector(x);
                var iy = indexSelector(y);
                if (ix == iy)
                {
                    // The count check lets a first match with key 0 through, since originalValue
                    // also starts at 0.
                    if (count == 0 || ix != originalValue)
                    {
                        ++count;
                        originalValue = ix;
                        yield return x;
                    }
                    ++i; ++j;
                }
                else if (ix < iy) { ++i; }
                else { ++j; }
            }
        }

        /// <summary>
        /// Yielded elements come from the shorter list, which may be the second argument after the
        /// swap.
        /// </summary>
        private static IEnumerable<T> BinarySearchIntersect<T>(
            this GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> first,
            GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> second,
            Func<T, int> indexSelector)
        {
            if (first.Count > second.Count)
            {
                var swap = first;
                first = second;
                second = swap;
            }

            var comparer = new KeySelectorComparer<T>(indexSelector);
            var j = 0;
            for (var i = 0; i < first.Count; ++i)
            {
                var x = first[i];
                // Searching starts at the previous match, since sorted keys mean no later match
                // can lie before it.
                var jx = second.BinarySearch(j, second.Count - j, x, comparer);
                if (jx < 0) { continue; }
                j = jx;
                // A repeated key in the shorter list is yielded only for its first occurrence.
                if (i != 0 && indexSelector(first[i - 1]) == indexSelector(x)) { continue; }
                yield return x;
            }
        }

        /// <summary>
        /// Searches positions index to index + length - 1 and returns the match position, or the
        /// bitwise complement of the insertion point when nothing matches, so a negative result
        /// means not found.
        /// </summary>
        public static int BinarySearch<T>(this GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T> array, int index, int length, T value, IComparer<T> comparer)
        {
            int lo = index;
            int hi = index + length - 1;
            while (lo <= hi)
            {
                // Computing the midpoint from the gap avoids overflowing lo + hi on large indexes.
                int i = lo + ((hi - lo) >> 1);
                int order = comparer.Compare(array[i], value);

                if (order == 0) { return i; }
                if (order < 0) { lo = i + 1; }
                else { hi = i - 1; }
            }
            return ~lo;
        }
        /// <summary>
        /// Orders elements by their integer key alone, so elements with equal keys compare as
        /// equal.
        /// </summary>
        class KeySelectorComparer<T> : IComparer<T>
        {
            private readonly Func<T, int> _selector;
            public KeySelectorComparer(Func<T, int> selector) { _selector = selector; }
            public int Compare(T x, T y)
            {
                var xv = _selector(x);
                var yv = _selector(y);
                if (xv < yv) return -1;
                else if (xv > yv) return 1;
                else return 0;
            }
        }
    }
}

/*
 * Compares two lists index by index with an element comparer given at construction: two null lists
 * are equal, a single null list is not, and lists of different lengths are unequal before any
 * element is checked.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ArrayEqualityComparer<T> : IEqualityComparer<List<T>>
    {
        public _ArrayEqualityComparer(IEqualityComparer<T> comparer)
        {
            this._comparer = comparer;
        }

        private readonly IEqualityComparer<T> _comparer;

        public bool _equalsWith(List<T> a, List<T> b)
        {
            if (a == null)
            {
                if (b == null)
                {
                    return true;
                }
                return false;
            }
            if (b == null)
            {
                return false;
            }
            if (a.Count != b.Count)
            {
                return false;
            }
            // Stops at the first mismatch, e.g. [1,2,3] against [1,5,3] returns false at k = 1
            // without checking index 2.
            for (int k = 0, count = a.Count; k < count; k++)
            {
                if (!this._comparer._equalsWith(ArrayExtension.get(a, k), ArrayExtension.get(b, k)))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

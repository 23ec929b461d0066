/*
 * Treats two padding options as equal when all four sides match under the shared value-option
 * comparer. The sides are checked left, top, right, bottom, and the comparison stops at the first
 * mismatch.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PaddingOptionEqualityComparer : IEqualityComparer<IPaddingOption>
    {
        public static readonly _PaddingOptionEqualityComparer _paddingOptionEqualityComparer =　new _PaddingOptionEqualityComparer();

        public bool _equalsWith(IPaddingOption a, IPaddingOption b)
        {
            // The same instance, or two nulls, counts as equal; a single null does not.
            if (a == b) return true;
            if (a == null) return false;
            if (b == null) return false;

            if (!_ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.left, b.left)) return false;

            if (!_ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.top, b.top)) return false;

            if (!_ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.right, b.right)) return false;

            if (!_ValueOptionEqualityComparer._defaultEqualityComparer._equalsWith(a.bottom, b.bottom)) return false;

            return true;
        }
    }
}

/*
 * Compares two stroke-width options. They count as equal when they are the same reference, or when
 * both are non-null and their left, top, right and bottom values match under the shared number
 * comparer; the check stops at the first side that differs.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StrokeWidthOptionEqualityComparer : IEqualityComparer<IStrokeWidthOption>
    {
        public static readonly _StrokeWidthOptionEqualityComparer _strokeWidthOptionEqualityComparer = new _StrokeWidthOptionEqualityComparer();

        public bool _equalsWith(IStrokeWidthOption a, IStrokeWidthOption b)
        {
            // Two nulls pass here as reference-equal, so only a one-sided null reaches the checks
            // below and returns false.
            if (ReferenceEquals(a, b)) return true;
            if (a == null) return false;
            if (b == null) return false;
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.left, b.left)) return false;
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.top, b.top)) return false;
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.right, b.right)) return false;
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.bottom, b.bottom)) return false;
            return true;
        }
    }
}

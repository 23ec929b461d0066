/*
 * Checks whether two general style options match. They must be the same reference, or both
 * non-null with equal background, fill and stroke colors, dash pattern and stroke width. Each
 * field goes to the color, string or number comparer, and the first mismatch returns false.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StyleOptionEqualityComparer : IEqualityComparer<IStyleOption>
    {
        /// <summary>
        /// The comparer declares no instance fields, so this single static instance can be reused
        /// for every comparison.
        /// </summary>
        public static readonly _StyleOptionEqualityComparer _defaultEqualityComparer = new _StyleOptionEqualityComparer();

        public bool _equalsWith(IStyleOption a, IStyleOption b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null) return false;
            if (b == null) return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.backgroundColor, b.backgroundColor)) return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.fill, b.fill)) return false;
            if (!_ColorOptionEqualityComparer._colorOptionEqualityComparer._equalsWith(a.stroke, b.stroke)) return false;
            if (!_StringEqualityComparer._stringEqualityComparer._equalsWith(a.strokeDasharray, b.strokeDasharray)) return false;
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.strokeWidth, b.strokeWidth)) return false;
            return true;
        }
    }
}

/*
 * Two value options are equal when they are the same reference, or both non-null with the same
 * type and values the shared number comparer accepts.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionEqualityComparer : IEqualityComparer<IValueOption>
    {
        public static readonly _ValueOptionEqualityComparer _defaultEqualityComparer = new _ValueOptionEqualityComparer();

        public bool _equalsWith(IValueOption a, IValueOption b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null) return false;
            if (b == null) return false;
            // The type is checked first, so values are compared only for options of the same type.
            if (a.type != b.type) return false;
            if (!_NumberEqualityComparer._numberEqualityComparer._equalsWith(a.value, b.value)) return false;
            return true;
        }
    }
}

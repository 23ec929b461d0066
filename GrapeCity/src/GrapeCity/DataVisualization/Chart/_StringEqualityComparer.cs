/*
 * Compares strings after null handling and exposes a shared array comparer built on that same
 * string comparer.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StringEqualityComparer : IEqualityComparer<string>
    {
        public static readonly _StringEqualityComparer _stringEqualityComparer;
        public static readonly _ArrayEqualityComparer<string> _stringArrayEqualityComparer;
        public bool _equalsWith(string a, string b)
        {
            if ((a == null) && (b == null))
            {
                return true;
            }
            if (a == null)
            {
                return false;
            }
            if (b == null)
            {
                return false;
            }
            // C# string == is ordinal and case-sensitive, so "a" and "A" differ.
            return a == b;
        }
        static _StringEqualityComparer()
        {
            _stringEqualityComparer = new _StringEqualityComparer();
            // Order matters here: the array comparer receives the string instance, so that field
            // must be assigned first, or it would be given null.
            _stringArrayEqualityComparer = new _ArrayEqualityComparer<string>(_stringEqualityComparer);
        }
    }
}

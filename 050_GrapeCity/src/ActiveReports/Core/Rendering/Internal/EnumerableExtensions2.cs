using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Helper class to unify opers on T[]
    /// </summary>
    static class EnumerableExtensions2
    {
        public static T[] Uniq<T>(this IEnumerable<T> fields)
        {
            // Duplicates are removed by default equality; the order of the result is not
            // guaranteed to match the input.
            return new HashSet<T>(fields).ToArray();
        }
    }
}

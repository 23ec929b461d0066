/*
 * Calls a selector only when the value is present; otherwise returns default(TR) or an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class NullGuard
    {
        public static TR IfNotNull<T, TR>(this T value, Func<T, TR> selector)
            where T : class
        {
            return value != null ? selector(value) : default;
        }

        public static IEnumerable<TR> IfNotNull<T, TR>(this T value, Func<T, IEnumerable<TR>> selector)
        {
            // Comparing with default(T) also lets value types through, so for an int, 0 yields an
            // empty sequence.
            return !Equals(value, default(T)) ? selector(value) : Enumerable.Empty<TR>();
        }
    }
}

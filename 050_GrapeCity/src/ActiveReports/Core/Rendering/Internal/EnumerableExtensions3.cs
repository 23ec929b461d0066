/*
 * LINQ-style helpers that pick the element with the largest or smallest computed key, or thin a
 * sequence to every n-th item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class EnumerableExtensions3
    {
        public static T MaxObject<T, U>(this IEnumerable<T> source, Func<T, U> selector) where U : IComparable<U>
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            // Each key is computed once. On ties the later element wins, so keys 3, 5, 5 return
            // the third item. An empty source makes Aggregate throw.
            return source.Select(item => Tuple.Create(item, selector(item)))
                .Aggregate((max, current) => max == null || max.Item2.CompareTo(current.Item2) <= 0 ? current : max).Item1;
        }

        public static T MinObject<T, U>(this IEnumerable<T> source, Func<T, U> selector) where U : IComparable<U>
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            // Ties keep the earlier element, so keys 2, 1, 1 return the second item. Empty input
            // throws as in MaxObject.
            return source.Select(item => Tuple.Create(item, selector(item)))
                .Aggregate((min, current) => min == null || current.Item2.CompareTo(min.Item2) >= 0 ? min : current).Item1;
        }

        /// <summary>
        /// A deferred iterator that yields positions 0, step, 2*step and so on; step 3 over a..g
        /// gives a, d, g. A step of 1 yields every item, and zero or negative steps yield only the
        /// first.
        /// </summary>
        public static IEnumerable<T> Step<T>(this IEnumerable<T> items, int step)
        {
            var index = 0;
            foreach (var item in items)
            {
                if (index == 0)
                {
                    yield return item;
                }

                index++;
                if (index == step)
                {
                    index = 0;
                }
            }
        }
    }
}

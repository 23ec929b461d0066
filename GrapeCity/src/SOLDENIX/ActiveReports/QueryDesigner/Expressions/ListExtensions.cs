/*
 * Adds a ForEach extension for any sequence that runs an action on each item in enumeration order;
 * a null action throws before anything is enumerated.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    static class ListExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}

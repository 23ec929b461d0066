/*
 * Adds each item of a sequence to a collection in order, doing nothing when the sequence is null.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}

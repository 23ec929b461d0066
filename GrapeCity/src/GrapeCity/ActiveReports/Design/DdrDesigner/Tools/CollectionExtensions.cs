using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Provides some extension methods for collection-based structures.
    /// </summary>
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Add all elements from specified <paramref name="collection"/> to
        /// destination <paramref name="target"/> collection.
        /// </summary>
        /// <typeparam name="T"><i>Target</i> collection element type.</typeparam>
        /// <param name="target"><i>Target</i> collection to which add elements.</param>
        /// <param name="collection"><i>Source</i> collection from which get elements to add.</param>
        public static void AddRange<T>(this ICollection<T> target, IEnumerable<T> collection)
        {
            // A null source adds nothing and leaves the target unchanged.
            if (collection == null)
                return;

            // Items are added one at a time in source order, and duplicates are passed on to the
            // target's Add. If Add throws partway through, the items already added stay in the
            // target.
            foreach (var item in collection)
            {
                target.Add(item);
            }
        }
    }
}

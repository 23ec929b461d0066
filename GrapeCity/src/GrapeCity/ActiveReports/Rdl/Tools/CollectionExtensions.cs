using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Rdl.Tools
{
    /// <summary>
    /// This class contains extension methods for collections, which help simplify working with collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Returns the sum of the items within the provided collection.
        /// </summary>
        public static Length Sum(this IEnumerable<Length> seq)
        {
            // Starts from Length.Zero, so an empty sequence sums to zero; for example 1in and 2in
            // give 3in through Length's + operator.
            return seq.Aggregate(Length.Zero, (a, b) => a + b);
        }

        /// <summary>
        /// Adds items to the end of the collection
        /// </summary>
        /// <param name="collection">The collection to which the items are appended</param>
        /// <param name="items">The items to be appended to the end of the collection</param>
        /// <returns>Modified collection</returns>        
        public static TCollection AddRange<TCollection, TItem>(this TCollection collection, IEnumerable<TItem> items)
            where TCollection : ICollection<TItem>
        {
            // A null items argument is ignored and the collection is returned unchanged; a null
            // collection is not checked and fails on the first Add.
            if (items == null)
                return collection;
            foreach (TItem item in items)
                collection.Add(item);
            return collection;
        }

        /// <summary>
        /// This extension method performs provided action for each element within the sequence.
        /// </summary>
        internal static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            // Runs eagerly in sequence order; a null enumerable or action throws.
            foreach (T item in enumerable)
                action.Invoke(item);
        }
    }
}

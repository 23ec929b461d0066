using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Collection helpers of the designer (written from their callers; only the members that built
    /// code calls so far).
    /// </summary>
    internal static partial class CollectionHelper
    {
        /// <summary>
        /// Runs the action on each item; a null sequence does nothing.
        /// </summary>
        internal static void ForEach<T>(IEnumerable<T> items, Action<T> action)
        {
            if (items == null)
                return;
            foreach (var item in items)
                action(item);
        }
    }
}

/*
 * Appends every item of a sequence to a collection and returns that same collection so calls can
 * be chained; a null sequence adds nothing.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal {
	internal static class CollectionExtensions2 {
		public static TCollection AddItems<TCollection, TItem>(this TCollection collection, IEnumerable<TItem> items)
			where TCollection : ICollection<TItem> {
			if (items == null)
				return collection;
			foreach (TItem item in items) {
				collection.Add(item);
			}
			return collection;
		}
	}
}

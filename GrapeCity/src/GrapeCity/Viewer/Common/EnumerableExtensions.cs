using System.Collections.Generic;
using System;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Extended collection functions
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		///     Execute an action for each element in source collection
		/// </summary>
		/// <param name="source">initial collection</param>
		/// <param name="action">action to execute for each element</param>
		/// <typeparam name="T">Type of collection</typeparam>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			// Only action is checked; a null source throws when enumeration starts.
			if (action == null)
				throw new ArgumentNullException("action");

			foreach (var element in source)
			{
				action(element);
			}
		}

		/// <summary>
		///     Get selection from two collections grouping into single collection
		/// </summary>
		/// <param name="source1">First collection</param>
		/// <param name="source2">Second collection</param>
		/// <param name="selector">Selector function for two collections</param>
		/// <typeparam name="TSource1">Type of first collection element</typeparam>
		/// <typeparam name="TSource2">Type of second collection element</typeparam>
		/// <typeparam name="TResult">Type of selected collection element</typeparam>
		/// <returns>Selected collection</returns>
		public static IEnumerable<TResult> ZipEx<TSource1, TSource2, TResult>(this IEnumerable<TSource1> source1,
			IEnumerable<TSource2> source2, Func<TSource1, TSource2, TResult> selector)
		{
			// Stops at the shorter sequence; extra elements of the longer one are never read. The
			// enumerators are not disposed.
			IEnumerator<TSource1> enumerator = source1.GetEnumerator();
			IEnumerator<TSource2> enumerator2 = source2.GetEnumerator();
			while (enumerator.MoveNext() && enumerator2.MoveNext())
			{
				yield return selector(enumerator.Current, enumerator2.Current);
			}
		}

		/// <summary>
		///     Get recursive flat collection from collection of objects and selector
		/// </summary>
		/// <param name="source">Source collection</param>
		/// <param name="selector">Selector function</param>
		/// <typeparam name="T">Type of collection</typeparam>
		/// <returns>Flattened recursive collection</returns>
		public static IEnumerable<T> GetRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> selector)
		{
			// Depth-first pre-order: each item comes before its descendants. A cycle in selector
			// never ends, and the selector must not return null.
			foreach (var sourceItem in source)
			{
				yield return sourceItem;

				var recursive = selector(sourceItem);
				foreach (var item in recursive.GetRecursive(selector))
				{
					yield return item;
				}
			}
		}
	}
}

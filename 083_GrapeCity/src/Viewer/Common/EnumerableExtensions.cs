using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// Extensions to IEnumerable
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class EnumerableExtensions {
	    /// <summary>
	    /// Action each items of enumerable.
	    /// </summary>
	    /// <typeparam name="T">Element type.</typeparam>
	    /// <param name="source">Source enumerable.</param>
	    /// <param name="action">Action delegation to be applied each items.</param>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
			// Source is not checked here. A null source throws when enumerated.
			if (action == null) {
				throw new ArgumentNullException(nameof(action));
			}
			foreach (var arg in source) {
				action(arg);
			}
		}

        /// <summary>
        /// Zip two enumerable
        /// </summary>
        /// <typeparam name="TSource1">First enumerable type.</typeparam>
        /// <typeparam name="TSource2">Second enumerable.</typeparam>
        /// <typeparam name="TResult">Zipped enumerable.</typeparam>
        /// <param name="source1">First source.</param>
        /// <param name="source2">Seconde source.</param>
        /// <param name="selector">Selector of result</param>
		public static IEnumerable<TResult> ZipEx<TSource1, TSource2, TResult>(
			this IEnumerable<TSource1> source1, IEnumerable<TSource2> source2, Func<TSource1, TSource2, TResult> selector)
		{
			// Enumeration starts only when the result is iterated, because this is an iterator
			// method.
			var e1 = source1.GetEnumerator();
			var e2 = source2.GetEnumerator();
			// Short-circuit: once e1 runs out, e2 is not advanced. The result is as long as the
			// shorter sequence.
			while (e1.MoveNext() && e2.MoveNext())
				yield return selector(e1.Current, e2.Current);
		}

	    /// <summary>
	    /// Get all child items.
	    /// </summary>
	    /// <typeparam name="T">Type of items.</typeparam>
	    /// <param name="source">Parent source.</param>
	    /// <param name="selector">Extractor of children from parents.</param>
	    /// <returns>All children include source it self.</returns>
	    public static IEnumerable<T> GetRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> selector) {
		    // Depth-first, pre-order: each item is yielded before its children. Items with
		    // children A(B, C) give A, B, C.
		    foreach (var item in source)
		    {
		        yield return item;
		        // Recursion has no cycle guard, so a cycle among children never ends. selector
		        // must return an empty sequence, not null, for leaves.
		        foreach (var subItem in selector(item).GetRecursive(selector))
		        {
		            yield return subItem;
		        }
            }
	    }
	}
}

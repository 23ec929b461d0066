using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class EnumerableExtensions3
	{
		/// <summary>
		/// Level-by-level search: each level is tested before its children are searched. An empty
		/// collection gives default(T). Cyclic child links never end.
		/// </summary>
		public static T BreadthFindFirst<T>(IEnumerable<T> collection, Func<T, IEnumerable<T>> values, Predicate<T> testFound)
		{
			if (!collection.Any())
				return default(T);

			var nextvalues = new List<T>();
			
			foreach (var parentValue in collection)
			{
				if (testFound(parentValue))
				{
					return parentValue;
				}
				nextvalues.AddRange(values(parentValue));
			}
			return BreadthFindFirst(nextvalues, values, testFound);
		}

		/// <summary>
		/// Applies a side effect to each element yielded by the specified sequence.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source sequence.</typeparam>
		/// <param name="source">The source sequence from which elements will be consumed.</param>
		/// <param name="action">The side-effect function to be applied to each element yielded by the source sequence.</param>
		/// <exception cref="System.ArgumentNullException">Thrown if any of the input parameters is null.</exception>
		internal static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (action == null)
				throw new ArgumentNullException("action");

			foreach (var item in source)
			{
				action(item);
			}
		}

		/// <summary>
		/// Returns the zero-based position of the first item equal to value under the default
		/// comparer, or -1 if there is none.
		/// </summary>
		public static int IndexOf<T>(this IEnumerable<T> items, T value)
		{
			var index = 0;
			foreach (var itemValue in items)
			{
				if (EqualityComparer<T>.Default.Equals(itemValue, value))
					return index;
				index++;
			}
			return -1;
		}
	}
}

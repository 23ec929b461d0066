using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Collection of extension methods that allow to work with IItemCollection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ItemCollectionExtensions
	{
		/// <summary>
		/// Building an instance of ItemCollection class.
		/// </summary>
		/// <param name="getCount">Function that returns collection length.</param>
		/// <param name="getItem">Function that returns item value given an index.</param>
		/// <typeparam name="TR">Item's type.</typeparam>
		/// <returns>IItemCollection based on lambdas provided.</returns>
		/// <remarks>
		/// This methos is intented for ease of test writing only.
		/// </remarks>
		public static IItemCollection<TR> FromLambda<TR>(Func<int> getCount, Func<int, TR> getItem)
		{
			return new ItemCollection<TR>(getCount, getItem);
		}
		/// <summary>
		/// Wraps a collection element into a form suitable for data display.
		/// </summary>
		/// <param name="source">Interator collection to be wrapped.</param>
		/// <param name="f">Wrapping function.</param>
		/// <typeparam name="TI">Type of collection element.</typeparam>
		/// <typeparam name="TR">Type of element after wrapping.</typeparam>
		/// <returns></returns>
		public static IItemCollection<TR> Map<TI, TR>(this IItemCollection<TI> source, Func<TI, TR> f)
		{
			// Nothing is copied; Count and items are read from source on every access, so later
			// changes to source show through.
			return new ItemCollection<TR>(() => source.Count, i => f(source[i]));
		}
		/// <summary>
		/// Wraps a collection element into a form suitable for data display.
		/// </summary>
		/// <param name="source">Interator collection to be wrapped.</param>
		/// <param name="f">Wrapping funcion that takes origianl collection item as well as itg index as arguments.</param>
		/// <typeparam name="TI">Type of collection element.</typeparam>
		/// <typeparam name="TR">Type of element after wrapping.</typeparam>
		/// <returns></returns>
		public static IItemCollection<TR> Map<TI, TR>(this IItemCollection<TI> source, Func<TI, int, TR> f)
		{
			// Same lazy wrapping as above, with the index also passed to f so the projection can
			// depend on position.
			return new ItemCollection<TR>(() => source.Count, i => f(source[i], i));
		}

		/// <summary>
		/// A view over two delegates; it stores no items, and index checks are left to getItem.
		/// </summary>
		private sealed class ItemCollection<T> : IItemCollection<T>
		{
			private readonly Func<int> _getCount;
			private readonly Func<int, T> _getItem;

			public ItemCollection(Func<int> getCount, Func<int, T> getItem)
			{
				_getCount = getCount;
				_getItem = getItem;
			}

			public int Count => _getCount();

			public T this[int index] => _getItem(index);
		}
	}
}

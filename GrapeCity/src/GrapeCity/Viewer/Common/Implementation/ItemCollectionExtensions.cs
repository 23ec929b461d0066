/*
 * Builds IItemCollection views backed by delegates, so nothing is copied. A mapped collection
 * reads its count and items from the source on each access and applies the projection every time
 * an index is read. A view therefore follows later changes to its source.
 */
using System;
using GrapeCity.Viewer.Common;

namespace GrapeCity.Viewer.Common.Implementation
{
	public static class ItemCollectionExtensions
	{
		public static IItemCollection<TR> FromLambda<TR>(Func<int> getCount, Func<int, TR> getItem)
		{
			return new DelegateItemCollection<TR>(getCount, getItem);
		}

		public static IItemCollection<TR> Map<TI, TR>(this IItemCollection<TI> source, Func<TI, TR> f)
		{
			return new DelegateItemCollection<TR>(() => source.Count, i => f(source[i]));
		}

		/// <summary>
		/// The projection also receives the item's position in the source.
		/// </summary>
		public static IItemCollection<TR> Map<TI, TR>(this IItemCollection<TI> source, Func<TI, int, TR> f)
		{
			return new DelegateItemCollection<TR>(() => source.Count, i => f(source[i], i));
		}

		/// <summary>
		/// No results are cached: each Count or indexer call runs its delegate again.
		/// </summary>
		private sealed class DelegateItemCollection<T> : IItemCollection<T>
		{
			private readonly Func<int> _getCount;
			private readonly Func<int, T> _getItem;

			public DelegateItemCollection(Func<int> getCount, Func<int, T> getItem)
			{
				_getCount = getCount;
				_getItem = getItem;
			}

			public int Count => _getCount();

			public T this[int index] => _getItem(index);
		}
	}
}

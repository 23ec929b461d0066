/*
 * Wraps lists, sequences and other item collections as read-only IItemCollection views, picking a
 * cheaper implementation by size. Zero items give one shared empty instance per item type, one
 * item gives a single-value holder, and more give a list-backed view. ToItemCollection on a
 * sequence reads the source once and copies it, while ToLazyItemCollection pulls items from one
 * shared enumerator only as they are asked for. Downcast presents a collection of a derived item
 * type as a collection of its base type without copying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	public static class ItemCollectionExtensions
	{
		/// <summary>
		/// No items are copied: each read goes through to the input, so later changes to the input
		/// show through.
		/// </summary>
		public static IItemCollection<TO> Downcast<TI, TO>(this IItemCollection<TI> input) where TI : TO
		{
			return (IItemCollection<TO>) new ItemCollectionExtensions.WrapCollection<TI, TO>(input);
		}

		/// <summary>
		/// Zero and one items need no reference to the list. From two items on, the list itself is
		/// wrapped without a copy, so later edits to it stay visible through the result.
		/// </summary>
		public static IItemCollection<T> ToItemCollection<T>(this IList<T> list)
		{
			switch (list.Count)
			{
				case 0:
					return ItemCollectionExtensions.EmptyItemCollection<T>.Instance;
				case 1:
					return (IItemCollection<T>) new ItemCollectionExtensions.OneItemCollection<T>(list[0]);
				default:
					return (IItemCollection<T>) new ItemCollectionExtensions.ItemCollection<T>(list);
			}
		}

		/// <summary>
		/// The sequence is enumerated exactly once. The first two MoveNext calls decide between the
		/// empty and single-item forms before any list is allocated.
		/// </summary>
		public static IItemCollection<T> ToItemCollection<T>(this IEnumerable<T> seq)
		{
			using (IEnumerator<T> enumerator = seq.GetEnumerator())
			{
				if (!enumerator.MoveNext())
					return ItemCollectionExtensions.Empty<T>();
				T obj = enumerator.Current;
				if (!enumerator.MoveNext())
					return (IItemCollection<T>) new ItemCollectionExtensions.OneItemCollection<T>(obj);
				// The first item was already read, so it seeds the list; the do-while then adds
				// the item the second MoveNext found before moving again.
				List<T> items = new List<T>() { obj };
				do
				{
					List<T> ts = items;
					T current = enumerator.Current;
					ts.Add(current);
				}
				while (enumerator.MoveNext());
				return (IItemCollection<T>) new ItemCollectionExtensions.ItemCollection<T>((IList<T>) items);
			}
		}

		public static IItemCollection<T> ToLazyItemCollection<T>(this IEnumerable<T> source)
		{
			return (IItemCollection<T>) new ItemCollectionExtensions.LazyItemCollection<T>(source);
		}

		public static IItemCollection<T> Empty<T>()
		{
			return ItemCollectionExtensions.EmptyItemCollection<T>.Instance;
		}

		/// <summary>
		/// Holds a reference to the inner collection, and each read converts a TI item to TO on
		/// access.
		/// </summary>
		private class WrapCollection<TI, TO> : IItemCollection<TO>, IReadOnlyList<TO>, IEnumerable<TO>, IEnumerable, IReadOnlyCollection<TO> where TI : TO
		{
			private readonly IItemCollection<TI> _items;

			public WrapCollection(IItemCollection<TI> items)
			{
				if (items == null)
					throw new ArgumentNullException("items");
				this._items = items;
			}

			public int Count
			{
				get
				{
					return this._items.Count;
				}
			}

			public TO this[int index]
			{
				get
				{
					return (TO) this._items[index];
				}
			}

			public IEnumerator<TO> GetEnumerator()
			{
				return this._items.Cast<TO>().GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				// The untyped enumerator yields the inner TI items as they are, without the TO
				// cast.
				return (IEnumerator) this._items.GetEnumerator();
			}
		}

		private class ItemCollection<T> : IItemCollection<T>, IReadOnlyList<T>, IEnumerable<T>, IEnumerable, IReadOnlyCollection<T>
		{
			private readonly IList<T> _items;

			public ItemCollection(IList<T> items)
			{
				this._items = items;
			}

			public int Count
			{
				get
				{
					return this._items.Count;
				}
			}

			public IEnumerator<T> GetEnumerator()
			{
				return this._items.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return (IEnumerator) this._items.GetEnumerator();
			}

			public T this[int index]
			{
				get
				{
					return this._items[index];
				}
			}
		}

		/// <summary>
		/// Items are read from the source into _list one at a time on demand, and both enumeration
		/// and indexing share that cache. The source enumerator is taken in the constructor, so the
		/// source is walked at most once whatever the number of readers.
		/// </summary>
		private sealed class LazyItemCollection<T> : IItemCollection<T>, IReadOnlyList<T>, IEnumerable<T>, IEnumerable, IReadOnlyCollection<T>
		{
			/// <summary>
			/// Stays null until the first item arrives, so an empty source never allocates it.
			/// </summary>
			private List<T> _list;
			private readonly IEnumerator<T> _enumerator;
			/// <summary>
			/// Set once MoveNext returns false; from then on _list holds every item and no more
			/// will be added.
			/// </summary>
			private bool _cached;

			public LazyItemCollection(IEnumerable<T> source)
			{
				if (source == null)
					throw new ArgumentNullException("source");
				this._enumerator = source.GetEnumerator();
			}

			public IEnumerator<T> GetEnumerator()
			{
				// Once fully cached, the list no longer changes, so a plain foreach over it is
				// enough.
				if (this._cached)
				{
					if (this._list == null)
						yield break;
					foreach (T item in this._list)
						yield return item;
					yield break;
				}
				// Walks by index rather than with a list enumerator because other readers may
				// append to _list between yields; it first uses items already cached, then pulls
				// one more with CacheItem, and stops only when the source is exhausted.
				int index = 0;
				while (true)
				{
					if (this._list != null && index < this._list.Count)
					{
						yield return this._list[index++];
						continue;
					}
					this.CacheItem();
					if (this._list != null && index < this._list.Count)
					{
						yield return this._list[index++];
						continue;
					}
					if (this._cached)
						yield break;
				}
			}

			private void CacheItem()
			{
				if (this._cached)
					return;
				// The lock keeps MoveNext and Current from interleaving between threads, so no
				// item is lost or added twice.
				lock (this._enumerator)
				{
					if (!this._enumerator.MoveNext())
					{
						this._cached = true;
					}
					else
					{
						if (this._list == null)
							this._list = new List<T>();
						List<T> list = this._list;
						T current = this._enumerator.Current;
						list.Add(current);
					}
				}
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return (IEnumerator) this.GetEnumerator();
			}

			public int Count
			{
				get
				{
					// Before caching is complete, the count is found by enumerating everything,
					// which also fills the cache.
					if (!this._cached)
						return Enumerable.Count<T>((IEnumerable<T>) this);
					if (this._list != null)
						return this._list.Count;
					return 0;
				}
			}

			public T this[int i]
			{
				get
				{
					// Items already cached are returned directly; otherwise items are pulled one
					// by one until index i exists, for example i = 3 needs four items. If the
					// source runs out first, ArgumentOutOfRangeException is thrown.
					if (this._cached || (this._list != null && i < this._list.Count))
						return this._list[i];
					do
					{
						this.CacheItem();
						if (this._list != null && i < this._list.Count)
							return this._list[i];
					}
					while (!this._cached);
					throw new ArgumentOutOfRangeException("index");
				}
			}
		}

		/// <summary>
		/// Instance is the one object handed out by Empty and by the zero-count cases of
		/// ToItemCollection.
		/// </summary>
		private class EmptyItemCollection<T> : IItemCollection<T>, IReadOnlyList<T>, IEnumerable<T>, IEnumerable, IReadOnlyCollection<T>
		{
			public static readonly IItemCollection<T> Instance = (IItemCollection<T>) new ItemCollectionExtensions.EmptyItemCollection<T>();

			private EmptyItemCollection()
			{
			}

			public IEnumerator<T> GetEnumerator()
			{
				yield break;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return (IEnumerator) this.GetEnumerator();
			}

			public int Count
			{
				get
				{
					return 0;
				}
			}

			public T this[int index]
			{
				get
				{
					throw new IndexOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Stores the item itself, with no list, and always reports a count of 1.
		/// </summary>
		private class OneItemCollection<T> : IItemCollection<T>, IReadOnlyList<T>, IEnumerable<T>, IEnumerable, IReadOnlyCollection<T>
		{
			private readonly T _item;

			public OneItemCollection(T item)
			{
				this._item = item;
			}

			public IEnumerator<T> GetEnumerator()
			{
				yield return this._item;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return (IEnumerator) this.GetEnumerator();
			}

			public int Count
			{
				get
				{
					return 1;
				}
			}

			public T this[int index]
			{
				get
				{
					return this._item;
				}
			}
		}
	}
}

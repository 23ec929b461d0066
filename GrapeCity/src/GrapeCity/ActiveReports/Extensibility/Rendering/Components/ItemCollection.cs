/*
 * Adapts lists and sequences to IItemCollection<T> and picks a holder by element count: a shared
 * empty instance, a single-item holder, a wrapper over an IList<T>, or a lazily cached view.
 * ToItemCollection reads a sequence at once. ToLazyItemCollection pulls items from one shared
 * enumerator only when an index or an enumeration reaches them, and keeps them in a list for later
 * reads. Downcast exposes a collection of a derived element type as its base type without copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Extension methods for IItemCollection&lt;T&gt;.
	/// </summary>
	public static class ItemCollectionExtensions
	{
        /// <summary>
        /// Converts the specified collection to collection of another type.
        /// </summary>
        /// <typeparam name="TO"></typeparam>
        /// <typeparam name="TI"></typeparam>
        /// <param name="input">The collection to convert.</param>
        /// <returns>Strongly typed converted collection.</returns>
        public static IItemCollection<TO> Downcast<TI, TO>(this IItemCollection<TI> input)
			where TI : TO
		{
			// No copy is made, so count, indexer and enumeration all read through to input.
			return new WrapCollection<TI, TO>(input);
		}

		private class WrapCollection<TI, TO> : IItemCollection<TO>
			where TI : TO
		{
			private readonly IItemCollection<TI> _items;

			public WrapCollection(IItemCollection<TI> items)
			{
			    if (items == null)
			        throw new ArgumentNullException("items");

				_items = items;
			}

			#region IItemCollection<TO> Members

			public int Count
			{
				get { return _items.Count; }
			}

			public TO this[int index]
			{
				get { return _items[index]; }
			}

			#endregion

			#region IEnumerable<TO> Members

			public IEnumerator<TO> GetEnumerator()
			{
				// The items are enumerated as objects and cast to TO one by one; the TI : TO
				// constraint lets every cast succeed.
				return ((System.Collections.IEnumerable)_items).Cast<TO>().GetEnumerator();
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			#endregion
		}

		public static IItemCollection<T> ToItemCollection<T>(this IList<T> list)
		{
			// Empty and one-item lists get dedicated holders. Longer lists are wrapped as they
			// are, without copying, so later changes to the caller's list show in the result. The
			// one-item case keeps only the element read here.
			switch (list.Count)
			{
				case 0:
					return EmptyItemCollection<T>.Instance;
				case 1:
					return new OneItemCollection<T>(list[0]);
				default:
					return new ItemCollection<T>(list);
			}
		}

		/// <summary>
		/// Converts IEnumerable&lt;T&gt; to IItemCollection&lt;T&gt;. This method may cause immediate enumeration of the sequence.
		/// </summary>
		public static IItemCollection<T> ToItemCollection<T>(this IEnumerable<T> seq)
		{
			// Reads at most two items to pick the holder. Example: {a, b, c} reads a, then b,
			// starts the list with a, adds b in the loop, reads and adds c, then stops and wraps
			// the three-item list.
			using (var en = seq.GetEnumerator())
			{
				if (!en.MoveNext())
					return Empty<T>();
				var item = en.Current;
				if (!en.MoveNext()) //only one element exists
					return new OneItemCollection<T>(item);
				var list = new List<T> { item };
				do
				{
					list.Add(en.Current);
				} while (en.MoveNext());
				return new ItemCollection<T>(list);
			}
		}

		private class ItemCollection<T> : IItemCollection<T>
		{
			readonly IList<T> _items;

			public ItemCollection(IList<T> items)
			{
				_items = items;
			}

			#region IItemCollection<T> Members

			public int Count
			{
				get { return _items.Count; }
			}

			public IEnumerator<T> GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return _items.GetEnumerator();
			}

			#endregion

			#region IReadOnlyList<T> Members

			public T this[int index]
			{
				get { return _items[index]; }
			}

			#endregion

		}

        //Lazily evaluates rendering extension's sequences
        private sealed class LazyItemCollection<T> : IItemCollection<T>
        {
            /// <summary>
            /// _list stays null until the first item is pulled. _cached becomes true once the
            /// source enumerator reports its end, and from then on _list holds every item.
            /// </summary>
            private List<T> _list;
            private readonly IEnumerator<T> _enumerator;
            private bool _cached;

            public LazyItemCollection(IEnumerable<T> source)
            {
                if (source == null)
                    throw new ArgumentNullException("source");
                _enumerator = source.GetEnumerator();
            }

            public IEnumerator<T> GetEnumerator()
            {
                // Once the source is used up, enumeration reads only the cached list.
                if (_cached)
                {
                    if (_list == null)
                        yield break;
                    using (var en = _list.GetEnumerator())
                        while (en.MoveNext())
                            yield return en.Current;
                    yield break;
                }

                // Before the end is reached, the index walks the cache and pulls one more item
                // from the source each time it runs past it. Several enumerators therefore share
                // one source and see the same order.
                for (var i = 0; ;)
                {
                    //try to find item in values
                    if (_list != null && i < _list.Count)
                        yield return _list[i++];
                    else
                    {
                        CacheItem();

                        if (_list != null && i < _list.Count)
                            yield return _list[i++];
                        else if (_cached)
                            yield break;
                    }
                }                
            }

            private void CacheItem()
            {
                //if we have no values calculated, cache a new one
                if (_cached) return;
                // The lock serializes MoveNext and Add on the single shared source enumerator.
                lock (_enumerator)
                {
                    if (!_enumerator.MoveNext())
                    {
                        _cached = true;
                        return;
                    }
                    if (_list == null)
                        _list = new List<T>();
                    _list.Add(_enumerator.Current);
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public int Count
            {
                get
                {
                    // Before the source is exhausted, the count comes from the LINQ Count
                    // extension, which enumerates this collection to the end and so fills the
                    // cache.
                    if (!_cached) return this.Count();
                    return _list == null ? 0 : _list.Count;
                }
            }

            public T this[int i]
            {
                get
                {                    
                    // With the cache complete, an out-of-range index is left to the List indexer
                    // to reject.
                    if (_list != null && (_cached || i < _list.Count))
                        return _list[i];

                    // Pulls items one at a time until index i is cached or the source ends.
                    // Example: with one cached item and i = 2, two pulls grow the cache to three
                    // items and _list[2] is returned.
                    for(;;)
                    {
                        CacheItem();
                        if (_list != null && i < _list.Count)
                            return _list[i];
                        if (_cached)
                            break;
                    }

                    throw new ArgumentOutOfRangeException("index");
                }
            }
        }

		/// <summary>
		/// Converts IEnumerable&lt;T&gt; to IItemCollection&lt;T&gt;. This method does not enumerate sequence until necessary.
		/// </summary>
        public static IItemCollection<T> ToLazyItemCollection<T>(this IEnumerable<T> source)
        {
            return new LazyItemCollection<T>(source);
        }


		private class EmptyItemCollection<T> : IItemCollection<T>
		{
			private EmptyItemCollection(){}

			/// <summary>
			/// One shared instance per element type; the private constructor keeps it the only one.
			/// </summary>
			public static readonly IItemCollection<T> Instance = new EmptyItemCollection<T>();

			#region IItemCollection<T> Members

			public IEnumerator<T> GetEnumerator()
			{
				yield break;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public int Count
			{
				get { return 0; }
			}

			public T this[int index]
			{
				get { throw new IndexOutOfRangeException(); }
			}

			#endregion IItemCollection<T> Members
		}

		private class OneItemCollection<T> : IItemCollection<T>
		{
			private readonly T _item;

			public OneItemCollection(T item)
			{
				_item = item;
			}

			#region IItemCollection<T> Members

			public IEnumerator<T> GetEnumerator()
			{
				yield return _item;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public int Count
			{
				get { return 1; }
			}

			public T this[int index]
			{
				// The index is not checked, so every value returns the single item.
				get { return _item; }
			}

			#endregion IItemCollection<T> Members
		}

		/// <summary>
		/// Returns empty sequence. You can use it in context definitions.
		/// </summary>
		public static IItemCollection<T> Empty<T>()
		{
			return EmptyItemCollection<T>.Instance;
		}
	}
}

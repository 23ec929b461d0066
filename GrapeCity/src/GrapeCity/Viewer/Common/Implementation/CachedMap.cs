/*
 * Presents a lazily mapped view of an integer-keyed source collection. Indexer reads go through a
 * GenericCache whose FetchItem handler calls mapItem on a miss, and whose PurgeItem handler passes
 * evicted entries to releaseItem. Change notifications from the source purge the affected entries
 * and are then re-raised to this object's own subscribers. Count comes from the source collection,
 * not the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Encapsulates the logic for cached mapping of a source collection to another target collection.
	/// </summary>
	public class CachedMap<TSource, TValue> : INotificationCollection<TValue> where TSource : class, INotifyCollectionChanged, ICollection<int>
	{
		/// <summary>
		/// When an add would exceed capacity, the cache purges down to this share of it; with
		/// capacity 100, targetSpace = min(99, 70) = 70, so 70 entries remain before the new one is
		/// added.
		/// </summary>
		private const double CacheFillFactor = 0.7;

		private readonly TSource _collection;
		private readonly GenericCache<int, TValue, CachedNodeFactory> _cache;

		public CachedMap(long capacity, TSource collection, Func<int, TValue> mapItem, Action<int, TValue> releaseItem)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}
			_collection = collection;
			_cache = new GenericCache<int, TValue, CachedNodeFactory>(CacheFillFactor, capacity);

			_cache.FetchItem += (sender, args) => args.Value = mapItem(args.Key);
			_cache.PurgeItem += (sender, args) => releaseItem(args.Node.Key, args.Node.Value);

			collection.CollectionChanged += CollectionOnCollectionChanged;
		}

		/// <summary>
		/// This method listens to the passed in collection (TSource) object for any
		/// changes.
		/// </summary>
		private void CollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			switch (args.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					//--Wipe out item caches.
					ClearCache();

					break;

				case NotifyCollectionChangedAction.Remove:
					//--Purge the cached items at or after the starting index.
					if (args.OldStartingIndex >= 0)
					{
						// Removal shifts later indexes down, so any cached entry at or after the
						// removal point may now stand for a different item; purging it calls
						// releaseItem and forces a remap on the next read. GetKeys returns a
						// copied list, so purging does not alter the sequence being enumerated.
						_cache.GetKeys().Where(i => i >= args.OldStartingIndex).ForEach(i => _cache.Purge(i));
					}
					else
					{
						throw new InvalidOperationException();
					}
					break;

				case NotifyCollectionChangedAction.Replace:
					//-- Purge the cached item that is being replaced.
					if (args.NewStartingIndex >= 0)
					{
						// Only the replaced index is dropped, since the other items keep their
						// positions.
						_cache.Purge(args.NewStartingIndex);
					}
					else
					{
						throw new InvalidOperationException();
					}
					break;
			}

			//--Finally, let interested parties know.
			RaiseCollectionChanged(args);
		}

		public void ClearCache()
		{
			_cache.PurgeAll();
		}

		/// <summary>
		/// Gets the mapped item at the specified index from the item cache,
		/// mapping it when it is not cached yet.
		/// </summary>
		public TValue this[int index]
		{
			get
			{
				// The bound is the source's current Count; on a miss the cache calls mapItem and
				// stores the result only when it is neither null nor default.
				if (index >= Count)
				{
					throw new IndexOutOfRangeException("index");
				}
				return _cache[index];
			}
		}

		public void RaiseItemChanged(int index)
		{
			// Reading through the cache maps the item if it is not cached, so the Replace event
			// carries the current value as both new and old item.
			TValue value = _cache[index];
			RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, value, index));
		}

		public void Refresh()
		{
			// Only cached keys raise a Replace event; uncached indexes raise nothing.
			foreach (int key in _cache.GetKeys())
			{
				RaiseItemChanged(key);
			}
		}

		public int Count
		{
			get { return _collection.Count; }
		}

		private NotifyCollectionChangedEventHandler _collectionChanged;

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				NotifyCollectionChangedEventHandler orig;
				// Delegates are immutable, so a combined delegate is built and swapped in only if
				// no other thread changed the field meanwhile; otherwise the loop retries with the
				// newer value.
				do
				{
					orig = _collectionChanged;
					NotifyCollectionChangedEventHandler replacement = orig + value;
					if (System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref _collectionChanged, replacement, orig) == orig)
						break;
				} while (true);
			}
			remove
			{
				NotifyCollectionChangedEventHandler orig;
				do
				{
					orig = _collectionChanged;
					NotifyCollectionChangedEventHandler replacement = orig - value;
					if (System.Threading.Interlocked.CompareExchange<NotifyCollectionChangedEventHandler>(ref _collectionChanged, replacement, orig) == orig)
						break;
				} while (true);
			}
		}

		void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			// Copying to a local means a concurrent unsubscribe cannot null the field between the
			// check and the call.
			var handler = _collectionChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		public void Dispose()
		{
			ClearCache();
		}

		public IEnumerator<TValue> GetEnumerator()
		{
			// Count is re-read on every step, and each item is mapped on demand through the
			// indexer.
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Each node counts as one unit, so the constructor's capacity acts as a maximum item
		/// count.
		/// </summary>
		private class UnitCacheNode : CacheNode<int, TValue>
		{
			public UnitCacheNode(int key, TValue value)
				: base(key, value)
			{
			}

			public override int SpaceUsed
			{
				get { return 1; }
			}
		}

		private class CachedNodeFactory : CacheNodeFactory<int, TValue>
		{
			public override CacheNode<int, TValue> CreateNew(int key, TValue node)
			{
				return new UnitCacheNode(key, node);
			}
		}
	}
}

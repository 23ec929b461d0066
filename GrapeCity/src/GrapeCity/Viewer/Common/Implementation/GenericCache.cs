using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Represents a generic cache
	/// </summary>
	/// <typeparam name="TKey">cache key type</typeparam>
	/// <typeparam name="TValue">cache value type</typeparam>
	public class GenericCache<TKey, TValue, TCacheNodeFactory> : IEnumerable<KeyValuePair<TKey, TValue>> where TCacheNodeFactory : CacheNodeFactory<TKey, TValue>, new()
	{
		private static readonly TCacheNodeFactory __nodeFactory = Activator.CreateInstance<TCacheNodeFactory>();

		private readonly ReaderWriterLock _lock = new ReaderWriterLock();
		private readonly IDictionary<TKey, CacheNode<TKey, TValue>> _store;
		private readonly double _fillFactor;
		private readonly long _capacity;
		private long _spaceUsed;

		private long _cacheHitCount;
		private long _cacheMissCount;

		public GenericCache(double fillFactor, long capacity)
		{
			if (fillFactor > 1.0 || fillFactor < 0.0)
			{
				throw new ArgumentException("FillFactor");
			}
			_store = new Dictionary<TKey, CacheNode<TKey, TValue>>();
			_fillFactor = fillFactor;
			_capacity = capacity;
		}

		/// <summary>
		/// Invoked when an item is purged from the cache
		/// </summary>
		public event EventHandler<PurgeItemEventArgs> PurgeItem;

		/// <summary>
		/// Invoked when the cache is missed, to fetch the value of the requested key
		/// </summary>
		public event EventHandler<FetchItemEventArgs> FetchItem;

		public double FillFactor
		{
			get { return _fillFactor; }
		}

		public long Capacity
		{
			get { return _capacity; }
		}

		public long SpaceUsed
		{
			get { return _spaceUsed; }
		}

		public int Count
		{
			get { return _store.Count; }
		}

		public void Add(TKey k, TValue v)
		{
			using (WithWriteLock())
			{
				//Remove any other node that has the same key
				if (ContainsKey(k))
				{
					Remove(k);
				}

				//Create a new node and see if it can be added
				CacheNode<TKey, TValue> node = __nodeFactory.CreateNew(k, v);

				// Eviction happens only when the new node would push usage over capacity.
				if (_spaceUsed + node.SpaceUsed > _capacity)
				{
					var purgeCapacity = (long)(_capacity * _fillFactor);
					// The target keeps room for the new node: with capacity 100 and fill factor
					// 0.7 it is min(99, 70) = 70.
					var targetSpace = Math.Min(_capacity - node.SpaceUsed, purgeCapacity);
					PurgeSpace(targetSpace);
				}

				//Add the node to the dictionary
				_store[k] = node;
				// _spaceUsed must stay equal to the sum of SpaceUsed over stored nodes; every
				// removal path subtracts the same amount.
				_spaceUsed += node.SpaceUsed;
			}
		}

		/// <summary>
		/// Purges a single record from the cache
		/// </summary>
		/// <param name="k">the key of the cache node</param>
		public void Purge(TKey k)
		{
			RemoveItem(k, true);
		}

		/// <summary>
		/// removes a single record from the cache
		/// </summary>
		/// <param name="k">the key of the cache node</param>
		public void Remove(TKey k)
		{
			RemoveItem(k, false);
		}

		/// <summary>
		/// Empties the entire cache
		/// </summary>
		public void Clear()
		{
			// Unlike PurgeAll, this raises no PurgeItem, so owners are not told to release values.
			_store.Clear();
			_spaceUsed = 0;
		}

		private void RemoveItem(TKey k, bool purging)
		{
			using (WithWriteLock())
			{
				if (!ContainsKey(k))
				{
					return;
				}
				CacheNode<TKey, TValue> node = _store[k];
				int nodeSpaceUsed = node.SpaceUsed;
				if (purging)
				{
					// The handler runs while the node is still stored and the write lock is held.
					OnPurgeItem(node);
				}
				_spaceUsed -= nodeSpaceUsed;
				_store.Remove(k);
			}
		}

		public void Touch(TKey k)
		{
			using (WithReadLock())
			{
				CacheNode<TKey, TValue> cacheNode;
				if (_store.TryGetValue(k, out cacheNode))
				{
					cacheNode.Touch();
				}
			}
		}

		public TValue GetValue(TKey k)
		{
			using (WithReadLock())
			{
				// The hit counter is raised on every lookup, misses included.
				Interlocked.Increment(ref _cacheHitCount);
				//If we have the key, return the value
				if (_store.ContainsKey(k))
				{
					Touch(k);
					return _store[k].Value;
				}

				// The reader lock is upgraded here; the upgrade may briefly release it, so another
				// thread can add the key first, and Add then replaces it.
				using (WithWriteLock())
				{
					Interlocked.Increment(ref _cacheMissCount);

					TValue nodeValue;
					OnFetchItem(k, out nodeValue);
					// Null or default values are not cached, so the fetch repeats on each access.
					if (nodeValue != null && !nodeValue.Equals(default(TValue)))
					{
						Add(k, nodeValue);
					}
					return nodeValue;
				}
			}
		}

		public TValue this[TKey k] { get { return GetValue(k); } }

		public bool ContainsKey(TKey k)
		{
			using (WithReadLock())
			{
				return _store.ContainsKey(k);
			}
		}

		public IEnumerable<TKey> GetKeys()
		{
			using (WithReadLock())
			{
				return _store.Keys.ToList();
			}
		}

		internal IEnumerable<TValue> GetValues()
		{
			using (WithReadLock())
			{
				foreach (CacheNode<TKey, TValue> node in _store.Values)
				{
					yield return node.Value;
				}
			}
		}

		internal CacheStatistics FetchStats()
		{
			return new CacheStatistics(this);
		}

		//---------------------------------------------------
		//Support for Cache Managment
		//---------------------------------------------------

		public void PurgeAll()
		{
			foreach (TKey k in GetKeys())
			{
				Purge(k);
			}
		}

		protected virtual void OnPurgeItem(CacheNode<TKey, TValue> node)
		{
			if (PurgeItem != null)
			{
				PurgeItem(this, new PurgeItemEventArgs(node));
			}
		}

		/// <summary>
		/// Raises FetchItem so that its handler supplies the value of the missed key
		/// </summary>
		/// <param name="nodekey">supplied key of cache item</param>
		/// <param name="nodeValue">out parameter which receives the value set by the event handler</param>
		protected virtual void OnFetchItem(TKey nodekey, out TValue nodeValue)
		{
			var args = new FetchItemEventArgs(nodekey);
			if (FetchItem != null)
			{
				FetchItem(this, args);
			}
			nodeValue = args.Value;
		}

		private void PurgeSpace(long targetSpace)
		{
			//We need to sort the items to purge
			List<CacheNode<TKey, TValue>> values = _store.Values.ToList();
			// Sorted by usage count, so the least-touched nodes are purged first.
			values.Sort();

			long estimatedSpaceUsed = _spaceUsed;
			foreach (CacheNode<TKey, TValue> node in values)
			{
				int spaceUsed = node.SpaceUsed;
				// Purge raises PurgeItem for each evicted node, letting the owner release it.
				Purge(node.Key);
				estimatedSpaceUsed -= spaceUsed;
				// Stops as soon as usage reaches the target, so only as many nodes as needed are
				// evicted.
				if (estimatedSpaceUsed <= targetSpace)
				{
					break;
				}
			}
		}

		//---------------------------------------------------
		//Locking routines
		//---------------------------------------------------

		private IDisposable WithReadLock()
		{
			// Waits up to ten seconds; ReaderWriterLock throws if the lock is not obtained in
			// time.
			_lock.AcquireReaderLock(10000);
			return new ActionDisposable<bool>(b => { _lock.ReleaseReaderLock(); }, false);
		}

		private IDisposable WithWriteLock()
		{
			// Upgrading instead of acquiring lets a thread that already holds a reader lock write
			// without deadlocking on itself.
			if (_lock.IsReaderLockHeld)
			{
				LockCookie lc = _lock.UpgradeToWriterLock(10000);
				// Disposing downgrades back to the reader lock the caller still holds.
				return new ActionDisposable<LockCookie>(c => _lock.DowngradeFromWriterLock(ref c), lc);
			}
			_lock.AcquireWriterLock(10000);
			return new ActionDisposable<bool>(_ => _lock.ReleaseWriterLock(), false);
		}

		//---------------------------------------------------
		//Enumeration
		//---------------------------------------------------

		IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
		{
			using (WithReadLock())
			{
				// The values are copied first so the dictionary may change while the caller
				// iterates.
				foreach (CacheNode<TKey, TValue> node in _store.Values.ToList())
				{
					yield return new KeyValuePair<TKey, TValue>(node.Key, node.Value);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
		}

		//---------------------------------------------------
		//Support for event handler arguments
		//---------------------------------------------------

		public sealed class PurgeItemEventArgs : EventArgs
		{
			internal PurgeItemEventArgs(CacheNode<TKey, TValue> node)
			{
				if (node == null)
				{
					throw new ArgumentNullException("node");
				}
				Node = node;
			}

			public CacheNode<TKey, TValue> Node { get; private set; }
		}

		/// <summary>
		/// Parameter for OnFetchItem - receives the cache key we're trying to access and sets the cache value.
		/// </summary>
		public sealed class FetchItemEventArgs : EventArgs
		{
			internal FetchItemEventArgs(TKey key)
			{
				Key = key;
				Value = default(TValue);
			}

			public static readonly FetchItemEventArgs Empty = new FetchItemEventArgs(default(TKey));
			public TKey Key { get; private set; }
			public TValue Value { get; set; }
		}

#pragma warning disable 0649
		internal struct CacheStatistics
		{
			public readonly int ItemsCount;
			public readonly long Size;
			public readonly long HitCount;
			public readonly long MissedHitsCount;
			public readonly IList<TKey> KeysInPool;

			internal CacheStatistics(GenericCache<TKey, TValue, TCacheNodeFactory> pool)
			{
				this.ItemsCount = pool.Count;
				this.Size = pool.SpaceUsed;
				this.HitCount = pool._cacheHitCount;
				this.MissedHitsCount = pool._cacheMissCount;
				this.KeysInPool = pool.GetKeys().ToList().AsReadOnly();
			}
		}
#pragma warning restore 0649
	}
}

/*
 * Holds values in a dictionary of cache nodes while a policy object tracks total space and item
 * count. Add builds a node through the factory and, when the policy reports the capacity exceeded,
 * purges nodes in their sort order until the new node fits under the purge target. Misses in
 * GetValue are filled by raising FetchItem, and evictions raise PurgeItem so listeners can release
 * what a node holds. All access goes through one ReaderWriterLock, and writers upgrade a reader
 * lock the thread already holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Document.Support;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Core.Document.ResourceStorage
{
    internal class GenericCache<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly ReaderWriterLock _lock = new ReaderWriterLock();

        private readonly IDictionary<TKey, CacheNode<TKey, TValue>> _store;

        private readonly CacheNodeFactory<TKey, TValue> _nodeFactory;

        private readonly ICachePolicy<TKey, TValue, CacheNode<TKey, TValue>> _cachePolicy;

        private long _cacheHitCount;

        private long _cacheMissCount;

        /// <summary>
        /// fillFactor turns capacity into the purge target: capacity 1000 with fillFactor 0.75
        /// purges once space exceeds 1000 and stops once space plus the incoming node is at most
        /// 750.
        /// </summary>
        public GenericCache(double fillFactor, long capacity, CacheNodeFactory<TKey, TValue> nodeFactory)
          : this(new CachePolicy<CacheNode<TKey, TValue>>(capacity, (long)(capacity * fillFactor)), nodeFactory)
        {
            if (fillFactor > 1d || fillFactor < 0d)
            {
                throw new ArgumentException("FillFactor");
            }
        }

        public GenericCache(ICachePolicy<TKey, TValue, CacheNode<TKey, TValue>> policy, CacheNodeFactory<TKey, TValue> nodeFactory)
        {
            if (nodeFactory == null)
            {
                throw new ArgumentNullException(nameof(nodeFactory));
            }

            _nodeFactory = nodeFactory;
            _store = new Dictionary<TKey, CacheNode<TKey, TValue>>();
            _cachePolicy = policy;
        }

        public event EventHandler<PurgeItemEventArgs> PurgeItem;

        public event EventHandler<FetchItemEventArgs> FetchItem;

        public ICachePolicy<TKey, TValue, CacheNode<TKey, TValue>> Policy
        {
            get
            {
                return _cachePolicy;
            }
        }

        /// <summary>
        /// An existing key is replaced through Remove, so the old node leaves the totals without a
        /// PurgeItem event. The new node is counted, taken back out while PurgeSpace makes room for
        /// its size, then counted again. For example, with capacity 100, target 80 and 90 used, a
        /// 30-sized node gives 120 &gt; 100, so nodes are purged until at most 50 is used.
        /// </summary>
        public void Add(TKey k, TValue v)
        {
            using (WithWriteLock())
            {
                if (ContainsKey(k))
                {
                    Remove(k);
                }

                CacheNode<TKey, TValue> node = _nodeFactory.CreateNew(k, v);
                node.Touch();
                _cachePolicy.Add(node);
                if (_cachePolicy.IsAboveLimit)
                {
                    _cachePolicy.Subtract(node);
                    PurgeSpace(node.SpaceUsed);
                    _cachePolicy.Add(node);
                }

                _store[k] = node;
            }
        }

        /// <summary>
        /// Purge raises PurgeItem before dropping the node; Remove does not.
        /// </summary>
        public void Purge(TKey k)
        {
            RemoveItem(k, true);
        }

        public void Remove(TKey k)
        {
            RemoveItem(k, false);
        }

        public void Clear()
        {
            // Raises no PurgeItem events.
            using (WithWriteLock())
            {
                _store.Clear();
                _cachePolicy.Clear();
            }
        }

        /// <summary>
        /// The event runs under the write lock and before the node is subtracted, so handlers still
        /// see it counted in the policy.
        /// </summary>
        private void RemoveItem(TKey k, bool purging)
        {
            using (WithWriteLock())
            {
                if (!ContainsKey(k))
                {
                    return; // Cached item does not exist or already removed
                }

                CacheNode<TKey, TValue> node = _store[k];
                if (purging)
                {
                    OnPurgeItem(node);
                }

                _cachePolicy.Subtract(node);
                _store.Remove(k);
            }
        }

        public void Touch(TKey k)
        {
            using (WithReadLock())
            {
                if (_store.TryGetValue(k, out var val))
                {
                    val.Touch();
                }
            }
        }

        /// <summary>
        /// A miss upgrades the held reader lock, raises FetchItem and caches the result only when
        /// it is neither null nor default(TValue). A handler that yields 0 or null is therefore
        /// asked again on the next call. The fetched value is returned either way.
        /// </summary>
        public TValue GetValue(TKey k)
        {
            using (WithReadLock())
            {
                Interlocked.Increment(ref _cacheHitCount);
                if (_store.ContainsKey(k))
                {
                    Touch(k);
                    return _store[k].Value;
                }

                using (WithWriteLock())
                {
                    Interlocked.Increment(ref _cacheMissCount);
                    OnFetchItem(k, out var value);
                    if (value != null && value.Equals(default(TValue)) is false)
                    {
                        Add(k, value);
                    }

                    return value;
                }
            }
        }

        public TValue this[TKey k]
        {
            get
            {
                return GetValue(k);
            }
        }

        public bool ContainsKey(TKey k)
        {
            using (WithReadLock())
            {
                return _store.ContainsKey(k);
            }
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate after the lock is released and PurgeAll can
        /// remove entries while looping.
        /// </summary>
        public IEnumerable<TKey> GetKeys()
        {
            using (WithReadLock())
            {
                return _store.Keys.ToList();
            }
        }

        /// <summary>
        /// As an iterator, this takes the read lock on the first MoveNext and holds it until
        /// enumeration ends or the enumerator is disposed.
        /// </summary>
        internal IEnumerable<TValue> GetValues()
        {
            using (WithReadLock())
            {
                foreach (var item in _store.Values)
                {
                    yield return item.Value;
                }
            }
        }

        /// <summary>
        /// Each key is purged on its own, raising PurgeItem and taking the write lock once per key.
        /// </summary>
        public void PurgeAll()
        {
            foreach (var key in GetKeys())
            {
                Purge(key);
            }
        }

        protected virtual void OnPurgeItem(CacheNode<TKey, TValue> node)
        {
            PurgeItem?.Invoke(this, new PurgeItemEventArgs(node));
        }

        /// <summary>
        /// Value stays default(TValue) when no handler sets it, which GetValue treats as nothing to
        /// cache.
        /// </summary>
        protected virtual void OnFetchItem(TKey key, out TValue value)
        {
            FetchItemEventArgs args = new FetchItemEventArgs(key);
            FetchItem?.Invoke(this, args);
            value = args.Value;
        }

        /// <summary>
        /// Nodes are visited in the order their own comparison sorts them. Purging stops once used
        /// space plus targetSpace is within the purge target, or after every node is gone.
        /// </summary>
        private void PurgeSpace(long targetSpace)
        {
            var sortedNodes = _store.Values.ToList();
            sortedNodes.Sort();
            foreach (var item in sortedNodes)
            {
                if (_cachePolicy.FitsInCache(targetSpace))
                {
                    return;
                }

                Purge(item.Key);
            }
        }

        /// <summary>
        /// ReaderWriterLock throws ApplicationException if the lock is not obtained within 10000
        /// milliseconds. Disposing the result releases the lock.
        /// </summary>
        private IDisposable WithReadLock()
        {
            _lock.AcquireReaderLock(10000);
            return new ActionDisposable<bool>(_ => _lock.ReleaseReaderLock(), false);
        }

        /// <summary>
        /// When this thread already holds a reader lock, acquiring the writer lock directly would
        /// block on its own reader lock. So it upgrades, and disposing downgrades with the cookie,
        /// which restores the reader lock for the enclosing scope.
        /// </summary>
        private IDisposable WithWriteLock()
        {
            if (_lock.IsReaderLockHeld)
            {
                LockCookie cookie = _lock.UpgradeToWriterLock(10000);
                return new ActionDisposable<LockCookie>(c => _lock.DowngradeFromWriterLock(ref c), cookie);
            }
            
            _lock.AcquireWriterLock(10000);
            return new ActionDisposable<bool>(_ => _lock.ReleaseWriterLock(), false);
        }

        /// <summary>
        /// Nodes are copied to a list first, but the read lock stays held across yields until
        /// enumeration ends or is disposed.
        /// </summary>
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            using (WithReadLock())
            {
                var copy = _store.Values.ToList();
                foreach (var node in copy)
                {
                    yield return new KeyValuePair<TKey, TValue>(node.Key, node.Value);
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }

        public PoolStats FetchStats()
        {
            return new PoolStats(this);
        }

        internal struct PoolStats
        {
            public readonly long ItemsCount;

            public readonly long Size;

            public readonly long HitCount;

            public readonly long MissedHitsCount;

            public readonly IList<TKey> KeysInPool;

            /// <summary>
            /// Counts and size come from the policy, and keys are copied into a read-only list, so
            /// the snapshot does not follow later changes.
            /// </summary>
            internal PoolStats(GenericCache<TKey, TValue> pool)
            {
                ItemsCount = pool.Policy.ItemCount;
                Size = pool.Policy.SpaceUsed;
                HitCount = pool._cacheHitCount;
                MissedHitsCount = pool._cacheMissCount;
                KeysInPool = pool.GetKeys().ToList().AsReadOnly();
            }
        }

        public sealed class FetchItemEventArgs : EventArgs
        {
            internal FetchItemEventArgs(TKey key)
            {
                Key = key;
                Value = default(TValue);
            }

            public static readonly FetchItemEventArgs Empty = new FetchItemEventArgs(default(TKey));

            public TKey Key
            {
                get;
                private set;
            }

            /// <summary>
            /// FetchItem handlers set this, and GetValue reads it after all handlers have run, so
            /// the last assignment wins.
            /// </summary>
            public TValue Value
            {
                get;
                set;
            }
        }

        public sealed class PurgeItemEventArgs : EventArgs
        {
            internal PurgeItemEventArgs(CacheNode<TKey, TValue> node)
            {
                if (node == null)
                {
                    throw new ArgumentNullException(nameof(node));
                }

                this.Node = node;
            }

            public CacheNode<TKey, TValue> Node
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Keeps running totals only from each node's SpaceUsed. It holds no nodes, so each Add
        /// must be matched by exactly one Subtract.
        /// </summary>
        public class CachePolicy<TCacheNode> : ICachePolicy<TKey, TValue, TCacheNode>
          where TCacheNode : CacheNode<TKey, TValue>
        {
            protected readonly long TargetCapacityOnPurge;

            public CachePolicy(long maxCapacity, long targetCapacityOnPurge)
            {
                Capacity = maxCapacity;
                TargetCapacityOnPurge = targetCapacityOnPurge;
            }

            public long Capacity
            {
                get;
            }

            public void Clear()
            {
                SpaceUsed = 0;
                ItemCount = 0;
            }

            public void Add(TCacheNode value)
            {
                SpaceUsed += value.SpaceUsed;
                ItemCount++;
            }

            public void Subtract(TCacheNode value)
            {
                SpaceUsed -= value.SpaceUsed;
                ItemCount--;
            }

            /// <summary>
            /// The test is strictly greater, so space equal to Capacity is still within the limit.
            /// </summary>
            public virtual bool IsAboveLimit => SpaceUsed > Capacity; // We could also inline this, but then it wouldn't be overridable

            /// <summary>
            /// With a target of 80 and 50 used, FitsInCache(30) is true and FitsInCache(31) is
            /// false.
            /// </summary>
            public virtual bool FitsInCache(long requiredSpace) => SpaceUsed + requiredSpace <= TargetCapacityOnPurge; // We could also inline this, but then it wouldn't be overridable

            public long SpaceUsed
            {
                get;
                private set;
            }

            public long ItemCount
            {
                get;
                private set;
            }
        }
    }
}

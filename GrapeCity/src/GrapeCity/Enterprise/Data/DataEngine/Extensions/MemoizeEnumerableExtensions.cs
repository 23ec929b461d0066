/*
 * Wraps a sequence so that its enumerator is taken only once and each item it produces is kept in
 * a shared list. Items are pulled one at a time under a lock by CacheItem, which the live
 * enumerator, the indexer, Count and BufferizeAll all drive. Once the source reports no more
 * items, the list is trimmed, the source enumerator is disposed and later enumerations read the
 * list directly. An exception from the source is stored and thrown again to later callers that try
 * to pull more items. Dispose releases the source enumerator and the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Collections;

namespace GrapeCity.Enterprise.Data.DataEngine.Extensions
{
    public static class MemoizeEnumerableExtensions
    {
        /// <summary>
        /// Nothing is read from the source here; only its enumerator is obtained, by the buffer's
        /// constructor.
        /// </summary>
        public static IBuffer<TSource> Memoize<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            return new MemoizedReadOnlyList<TSource>(source);
        }
        private sealed class MemoizedReadOnlyList<T> : IBuffer<T>, GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<T>, IDisposable
        {
            /// <summary>
            /// Stays null until the first item is pulled, so an empty source that has finished
            /// leaves it null.
            /// </summary>
            List<T> _list;
            /// <summary>
            /// Set to null once the source ends, fails or the buffer is disposed.
            /// </summary>
            IEnumerator<T> _enumerator;
            bool _disposed;
            bool _cached;
            /// <summary>
            /// The first exception thrown by the source; CacheItem throws it again on every later
            /// call.
            /// </summary>
            Exception _exception;
            readonly object _syncObj = new object();

            public MemoizedReadOnlyList(IEnumerable<T> source)
            {
                if (source == null) { throw new ArgumentNullException(nameof(source)); }
                // The enumerator is requested here, eagerly, so the source's setup code runs when
                // Memoize is called.
                _enumerator = source.GetEnumerator();
            }

            public IEnumerator<T> GetEnumerator()
            {
                if (_disposed) { throw new ObjectDisposedException(""); }
                if (!_cached)
                {
                    return GetLiveEnumerator();
                }
                return GetCachedEnumerator();
            }

            /// <summary>
            /// Reads item i from the list if it is already there, otherwise pulls one more item and
            /// tries again; several live enumerators can share one buffer because each only reads
            /// by position. For example, with 2 items cached, asking for i = 2 pulls a third item
            /// and yields it.
            /// </summary>
            IEnumerator<T> GetLiveEnumerator()
            {
                for (var i = 0; ; ++i)
                {
                    if (TryGetItem(i, out var item))
                    {
                        yield return item;
                        continue;
                    }
                    CacheItem();
                    if (TryGetItem(i, out var item2))
                    {
                        yield return item2;
                        continue;
                    }
                    // The loop stops only after the source has been fully read.
                    if (_cached)
                    {
                        break;
                    }
                }
            }

            bool TryGetItem(int index, out T p)
            {
                lock (_syncObj)
                {
                    if (_list != null && index < _list.Count)
                    {
                        p = _list[index];
                        return true;
                    }
                }
                p = default(T);
                return false;
            }

            IEnumerator<T> GetCachedEnumerator()
            {
                IEnumerator<T> source = this._list?.GetEnumerator();
                if (source == null) { return Enumerable.Empty<T>().GetEnumerator(); }
                return source;
            }

            /// <summary>
            /// Moves the source forward by exactly one item and appends it to the list, or marks
            /// the buffer complete when the source is exhausted.
            /// </summary>
            void CacheItem()
            {
                if (_cached) { return; }
                lock (_syncObj)
                {
                    // A failed source is never moved again; each later caller gets the same
                    // exception.
                    if (_exception != null) { throw _exception; }
                    if (_enumerator == null) { return; }
                    try
                    {
                        if (!_enumerator.MoveNext())
                        {
                            _cached = true;
                            _list?.TrimExcess();
                            DisposeUnderlying();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is stored before the enumerator is disposed, so later
                        // calls see the failure instead of silently treating the source as empty.
                        _exception = ex;
                        _list?.TrimExcess();
                        DisposeUnderlying();
                        throw;
                    }
                    // Current is read only after MoveNext returned true, and inside the lock, so
                    // items are appended in source order.
                    if (_list == null) { _list = new List<T>(); }
                    _list.Add(_enumerator.Current);
                }
            }

            private void DisposeUnderlying()
            {
                if (_enumerator == null) { return; }
                _enumerator.Dispose();
                _enumerator = null;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                if (_disposed) { throw new ObjectDisposedException(""); }
                return GetEnumerator();
            }

            public int Count
            {
                get
                {
                    // Until the source is complete, counting enumerates this buffer, which pulls
                    // and caches every remaining item.
                    if (!_cached) { return Enumerable.Count(this); }
                    else if (_list != null) { return this._list.Count; }
                    else { return 0; }
                }
            }

            /// <summary>
            /// Pulls items until the source ends, so afterwards every read comes from the list.
            /// </summary>
            public void BufferizeAll()
            {
                while (!_cached)
                {
                    CacheItem();
                }
            }

            public T this[int i]
            {
                get
                {
                    // Once complete, or once enough items are cached, the list answers directly
                    // without locking the source.
                    if (_cached || _list != null && i < _list.Count)
                    {
                        return _list[i];
                    }
                    // Pulls one item per pass until index i exists; with 2 items cached, [3] pulls
                    // items 2 and 3 and returns the last one. If the source ends first, the index
                    // is out of range.
                    do
                    {
                        CacheItem();
                        if (_list != null && i < _list.Count) { return _list[i]; }
                    }
                    while (!_cached);
                    throw new IndexOutOfRangeException();
                }
            }

            /// <summary>
            /// Repeated calls do nothing; after disposal GetEnumerator throws
            /// ObjectDisposedException.
            /// </summary>
            public void Dispose()
            {
                if (_disposed) { return; }
                lock (_syncObj)
                {
                    DisposeUnderlying();
                    _list?.Clear();
                    _list = null;
                }
                _disposed = true;
            }
        }
    }
}

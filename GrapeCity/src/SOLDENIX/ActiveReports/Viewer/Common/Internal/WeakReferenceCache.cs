/*
 * Caches factory-built values per key, holding them only through weak references so the garbage
 * collector can reclaim them; a reclaimed value is rebuilt on the next lookup. Dispose disposes
 * the values still alive and empties the cache.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal class WeakReferenceCache<TKey, TValue> : IDisposable
    {
        private readonly Func<TKey, TValue> _getItem;
        private readonly Dictionary<TKey, WeakReference> _cache = new Dictionary<TKey, WeakReference>();

        public WeakReferenceCache(Func<TKey, TValue> getItem)
        {
            _getItem = getItem;
        }

        public TValue this[TKey key]
        {
            get
            {
                WeakReference reference;
                // A null result never counts as alive, so a factory returning null is called again
                // on every lookup.
                if (_cache.TryGetValue(key, out reference) && reference.IsAlive)
                    return (TValue)reference.Target;
                var item = _getItem(key);
                // Overwrites a dead entry instead of adding, so each key keeps one reference.
                _cache[key] = new WeakReference(item);
                return item;
            }
        }

        public void Dispose()
        {
            foreach (var reference in _cache.Values)
            {
                // Values already collected are skipped, as they can no longer be reached for
                // disposal.
                if (!reference.IsAlive)
                    continue;
                var disposable = reference.Target as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            _cache.Clear();
        }
    }
}

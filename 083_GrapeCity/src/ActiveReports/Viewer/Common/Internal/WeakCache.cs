/*
 * Builds values lazily with the given factory and holds them only through weak references, so a
 * value the garbage collector has reclaimed is rebuilt on the next lookup. Dispose disposes the
 * values still alive and then empties the cache.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class WeakCache<TKey, TValue> : IDisposable
	{
		public WeakCache(Func<TKey, TValue> getItem)
		{
			_getItem = getItem;
		}

		public TValue this[TKey key]
		{
			get
			{
				if (_cache.TryGetValue(key, out var r) && r.IsAlive)
					return (TValue)r.Target;
				var item = _getItem(key);
				_cache[key] = new WeakReference(item);
				return item;
			}
		}

		public void Dispose()
		{
			foreach (var item in _cache.Values)
			{
				if (item.IsAlive && item.Target is IDisposable disposable)
					disposable.Dispose();
			}
			_cache.Clear();
		}

		private readonly Func<TKey, TValue> _getItem;
		private readonly Dictionary<TKey, WeakReference> _cache = new Dictionary<TKey, WeakReference>();
	}
}

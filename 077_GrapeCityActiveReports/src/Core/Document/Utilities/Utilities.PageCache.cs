/*
 * Caches pages by identifier and, when a disk cache is supplied, writes purged pages to it. A
 * purged page stays reachable through a weak reference and is rewritten to disk only if its
 * Generation is newer than the last one stored. A fetch first tries that weak reference, then
 * reloads from disk.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
	internal sealed class PageCache<T> : GenericCache<Guid, T> where T : Page
	{
		#region Weak cache implementation
		private sealed class PageCacheNode : CacheNode<Guid, T>
		{
			public PageCacheNode(Guid key, T value)
				: base(key, value)
			{
			}

			public override long SpaceUsed { get { return 1; } }
		}

		internal sealed class PageCacheNodeFactory : CacheNodeFactory<Guid, T>
		{
			public static readonly CacheNodeFactory<Guid, T> Instance = new PageCacheNodeFactory();

			private PageCacheNodeFactory()
			{
			}

			public override CacheNode<Guid, T> CreateNew(Guid key, T node)
			{
				return new PageCacheNode(key, node);
			}
		}
		#endregion

		private readonly IDictionary<Guid, WeakReference> _keyPool;
		private readonly DiskCache<Guid, T> _diskCache;
		private readonly IDictionary<Guid, int> _watermarkPool;

		/// <summary>
		/// With no disk cache, a purge throws instead of spilling to disk, so the limit is 1000000
		/// rather than 100.
		/// </summary>
		public PageCache(DiskCache<Guid, T> diskCache)
			: base(0.7, (diskCache == null ? 1000000 : 100), PageCacheNodeFactory.Instance)
		{
			_keyPool = new Dictionary<Guid, WeakReference>();
			_diskCache = diskCache;
			_watermarkPool = new Dictionary<Guid, int>();
		}

		protected override void OnPurgeItem(CacheNode<Guid, T> purgeItem)
		{
			base.OnPurgeItem(purgeItem);

			var page = purgeItem.Value;

			if (_diskCache == null)
				throw new InvalidOperationException("pages cache exceeds all limits");

			// Register a weak reference to purged node
			_keyPool[purgeItem.Key] = new WeakReference(page);

			// A disk copy is kept unless the page's Generation has passed the watermark recorded
			// at the last write.
			if (_diskCache.Contains(purgeItem.Key))
			{
				if (!IsOutdated(purgeItem.Key, page))
					return;

				_diskCache.Remove(purgeItem.Key);
			}

			_diskCache.Add(purgeItem.Key, page);
			_watermarkPool[purgeItem.Key] = page.Generation;
		}

		private bool IsOutdated(Guid key, T obj)
		{
			// If we have stored the obj before, test if we have stored any newer lazy
			// updates lately.
			int oldWatermark;
			// With no watermark the disk copy is treated as stale; watermark 3 with Generation 5
			// is also stale.
			if (!_watermarkPool.TryGetValue(key, out oldWatermark))
				return true;

			return oldWatermark < obj.Generation;
		}

		protected override void OnFetchItem(Guid key, out T obj)
		{
			base.OnFetchItem(key, out obj);

			WeakReference wr;
			if (_keyPool.TryGetValue(key, out wr))
			{
				// Weak reference holds the node until it is reclaimed by the GC
				obj = (T)wr.Target;
				if (obj != null)
				{
					return;
				}
			}

			// If the weak target was collected or never registered, the page is read from disk and
			// a new weak reference is stored.
			if (_diskCache == null)
				return;

			// Generate a new node 
			_keyPool[key] = new WeakReference(obj = _diskCache.Get(key));
		}
	}
}

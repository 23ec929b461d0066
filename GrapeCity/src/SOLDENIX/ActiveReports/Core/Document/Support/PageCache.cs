/*
 * Keeps pages in a memory cache and spills evicted pages to an optional disk cache. Each node
 * counts as one unit, so the budget is about 100 pages with a disk cache and 1,000,000 without
 * one. An evicted page is written to disk only when its generation is newer than the copy stored
 * for that key. A weak reference lets a fetch return a page that is still alive without reading
 * the disk.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.ResourceStorage;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal sealed class PageCache<T> : GenericCache<Guid, T> where T : Page
	{
		private readonly IDictionary<Guid, WeakReference> weakReferences;

		private readonly DiskCache<Guid, T> diskCache;

		private readonly IDictionary<Guid, int> generations;

		/// <summary>
		/// The limit passed to the base depends on whether a disk cache exists; the 0.7 argument is
		/// passed through unchanged.
		/// </summary>
		public PageCache(DiskCache<Guid, T> diskCache) : base(0.7, (long)((diskCache == null) ? 1000000 : 100), PageCache<T>.PageCacheNodeFactory<T>.Instance)
		{
			this.weakReferences = new Dictionary<Guid, WeakReference>();
			this.diskCache = diskCache;
			this.generations = new Dictionary<Guid, int>();
		}

		protected override void OnPurgeItem(CacheNode<Guid, T> node)
		{
			base.OnPurgeItem(node);
			T page = node.Value;
			if (this.diskCache == null)
			{
				throw new InvalidOperationException("pages cache exceeds all limits");
			}
			// The weak reference is recorded before the disk write, so a fetch can reuse the
			// in-memory object until it is collected.
			this.weakReferences[node.Key] = new WeakReference(page);
			if (this.diskCache.Contains(node.Key))
			{
				// The disk copy is replaced only for a higher generation. For example, a stored
				// generation of 3 with a page at 3 is skipped, while a page at 4 is removed,
				// re-added and recorded as 4.
				if (!this.IsNewerGeneration(node.Key, page))
				{
					return;
				}
				this.diskCache.Remove(node.Key);
			}
			this.diskCache.Add(node.Key, page);
			this.generations[node.Key] = page.Generation;
		}

		private bool IsNewerGeneration(Guid key, T page)
		{
			int generation;
			// A key with no recorded generation counts as newer, so its first eviction always
			// writes the page.
			return !this.generations.TryGetValue(key, out generation) || generation < page.Generation;
		}

		protected override void OnFetchItem(Guid key, out T page)
		{
			base.OnFetchItem(key, out page);
			WeakReference weakReference;
			if (this.weakReferences.TryGetValue(key, out weakReference))
			{
				// A collected target reads as null and falls through to the disk lookup; with no
				// disk cache, the page keeps whatever value the base returned.
				page = (T)((object)weakReference.Target);
				if (page != null)
				{
					return;
				}
			}
			if (this.diskCache == null)
			{
				return;
			}
			IDictionary<Guid, WeakReference> dictionary = this.weakReferences;
			Guid cacheKey = key;
			T loaded;
			page = loaded = this.diskCache.Get(key);
			dictionary[cacheKey] = new WeakReference(loaded);
		}

		private sealed class PageCacheNode<PageType> : CacheNode<Guid, PageType> where PageType : Page
		{
			public PageCacheNode(Guid key, PageType value) : base(key, value)
			{
			}

			public override long SpaceUsed
			{
				get
				{
					// Every page costs one unit regardless of its size, so the cache limit counts
					// pages.
					return 1L;
				}
			}
		}

		internal sealed class PageCacheNodeFactory<PageType> : CacheNodeFactory<Guid, PageType> where PageType : Page
		{
			private PageCacheNodeFactory()
			{
			}

			public override CacheNode<Guid, PageType> CreateNew(Guid key, PageType node)
			{
				return new PageCache<T>.PageCacheNode<PageType>(key, node);
			}

			public static readonly CacheNodeFactory<Guid, PageType> Instance = new PageCache<T>.PageCacheNodeFactory<PageType>();
		}
	}
}

/*
 * Caches PageView objects by integer key on GenericCache, with a fill factor of 0.7 passed to the
 * base class.
 */
using GrapeCity.Viewer.Common;

namespace GrapeCity.Viewer.Common.Implementation
{
	public class PageViewCache : GenericCache<int, PageView, PageViewCache.PageViewPoolNodeFactory>
	{
		private const double ViewCacheFillFactor = 0.7;

		public PageViewCache(long capacity)
			: base(ViewCacheFillFactor, capacity)
		{
		}

		private class PageViewCacheNode : CacheNode<int, PageView>
		{
			public PageViewCacheNode(int key, PageView value)
				: base(key, value)
			{
			}

			/// <summary>
			/// Every view counts as one unit, so the capacity limits the number of cached views
			/// rather than their memory size.
			/// </summary>
			public override int SpaceUsed => 1;
		}

		public sealed class PageViewPoolNodeFactory : CacheNodeFactory<int, PageView>
		{
			public override CacheNode<int, PageView> CreateNew(int key, PageView node)
			{
				return new PageViewCacheNode(key, node);
			}
		}
	}
}

/*
 * Caches PageView objects keyed by page index on top of GenericCache, supplying a node factory and
 * a fixed fill factor to the base.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Node pool representing pages as <see cref="PageView"/>
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PageViewCache : GenericCache<int, PageView, PageViewCache.PageViewPoolNodeFactory>
	{
		private class PageViewPoolNode : CacheNode<int, PageView>
		{
			public PageViewPoolNode(int key, PageView value) : base(key, value) { }
			/// <summary>
			/// Every cached page reports one unit of space, regardless of how large its view is.
			/// </summary>
			public override int SpaceUsed => 1;
		}

		/// <inheritdoc />
		public sealed class PageViewPoolNodeFactory : CacheNodeFactory<int, PageView>
		{
			/// <inheritdoc/>
			public override CacheNode<int, PageView> CreateNew(int key, PageView node) => new PageViewPoolNode(key, node);
		}

		/// <summary>
		/// Passed together with each capacity to the base constructor.
		/// </summary>
		private const double ViewCacheFillFactor = 0.7;

		/// <inheritdoc />		
		public PageViewCache(long capacity) : base(ViewCacheFillFactor, capacity) { }
	}
}

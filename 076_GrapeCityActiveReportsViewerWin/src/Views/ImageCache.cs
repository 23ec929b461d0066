/*
 * Caches images under integer keys in a GenericCache, where each node reports its space as the
 * image's pixel count.
 */
using System.Collections.Concurrent;
using System.Drawing;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class ImageCache : GenericCache<int, Image, ImageCache.ImagePoolNodeFactory>
	{
		public ImageCache(long capacity) : base(0.7, capacity) {}

		private class ImagePoolNode : CacheNode<int, Image>
		{
			private readonly int _pxCount;
			public ImagePoolNode(int key, Image value)
				: base(key, value)
			{
				// This is computed once, when the node is created; for example, an 800×600 image
				// counts as 480000.
				_pxCount = value.Width * value.Height;
			}

			public override int SpaceUsed => _pxCount;
		}

		public sealed class ImagePoolNodeFactory : CacheNodeFactory<int, Image>
		{
			public override CacheNode<int, Image> CreateNew(int key, Image node)
			{
				return new ImagePoolNode(key, node);
			}
		}
	}
}

/*
 * Caches images under integer keys and counts each entry's size as its pixel count, not bytes. The
 * nested factory lets the generic base build these pixel-counting nodes.
 */
using System.Drawing;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class ImageCache : GenericCache<int, Image, ImageCache.ImagePoolNodeFactory>
	{
		private class ImagePoolNode : CacheNode<int, Image>
		{
			private readonly int _pxCount;

			public ImagePoolNode(int key, Image value)
				: base(key, value)
			{
				// A 100×50 image counts as 5,000.
				_pxCount = (value.Width * value.Height);
			}

			public override int SpaceUsed { get { return _pxCount; } }
		}

		public ImageCache(long maxMemoryUsage) : base(0.7, maxMemoryUsage)
		{
		}

		public sealed class ImagePoolNodeFactory : CacheNodeFactory<int, Image>
		{
			public override CacheNode<int, Image> CreateNew(int key, Image value)
			{
				return new ImagePoolNode(key, value);
			}
		}
	}
}

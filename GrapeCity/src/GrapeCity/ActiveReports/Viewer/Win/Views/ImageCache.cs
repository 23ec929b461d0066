/*
 * Caches images by int key; the node factory wraps each image in an entry whose reported space is
 * its pixel count.
 */
using System.Drawing;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal sealed class ImageCache : GenericCache<int, Image, ImageCache.ImagePoolNodeFactory>
    {
        public ImageCache(long memoryLimit)
            : base(0.7, memoryLimit)
        {
        }

        private class ImagePoolNode : CacheNode<int, Image>
        {
            private readonly int _pxCount;

            public ImagePoolNode(int key, Image img)
                : base(key, img)
            {
                // Width times height is computed once when the entry is made; a 100×50 image
                // reports 5000.
                _pxCount = img.Width * img.Height;
            }

            public override int SpaceUsed => _pxCount;
        }

        public sealed class ImagePoolNodeFactory : CacheNodeFactory<int, Image>
        {
            /// <summary>
            /// The base cache is given this factory type, so every stored image gets a
            /// pixel-counting node.
            /// </summary>
            public override CacheNode<int, Image> CreateNew(int key, Image value) => new ImagePoolNode(key, value);
        }
    }
}

/*
 * Resolves an image source string to image info by handing it to a builder together with an
 * optional async resource pool. The provider keeps no other state, so each call depends only on
 * the source and the two dependencies fixed at construction.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageProvider : IImageProvider
    {
        private readonly IImageInfoBuilder _imageProvider_imageInfoBuilder;
        private readonly IAsyncResourcePool _imageProvider_asyncResoursePool;

        public _ImageProvider(
            IImageInfoBuilder imageInfoBuilder = default,
            IAsyncResourcePool asyncResiurcePool = default
        )
        {
            // A missing builder falls back to the shared _ImageInfoBuilder._imageInfoBuilder
            // instance. The pool is stored as given and may stay null.
            this._imageProvider_imageInfoBuilder = imageInfoBuilder != default ? imageInfoBuilder : _ImageInfoBuilder._imageInfoBuilder;
            this._imageProvider_asyncResoursePool = asyncResiurcePool;
        }

        public IImageInfo getImageInfo(
            string src
        )
        {
            return (this._imageProvider_imageInfoBuilder).buildImageInfo(
                src,
                this._imageProvider_asyncResoursePool
            );
        }
    }
}

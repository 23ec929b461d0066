/*
 * Resolves image information for a source string by passing it, along with an optional async
 * resource pool, to an image-info builder.
 */
using GrapeCity.DataVisualization.Rendering;

namespace GrapeCity.DataVisualization.Chart
{
    [Implements(typeof(IImageProvider))]
    public class _ImageProvider : IImageProvider
    {
        readonly IImageInfoBuilder _imageInfoBuilder;
        readonly IAsyncResourcePool _asyncResourcePool;

        public _ImageProvider(IImageInfoBuilder imageInfoBuilder = null, IAsyncResourcePool asyncResiurcePool = null)
        {
            // When no builder is supplied, the shared default builder is used, so callers can
            // construct this with no arguments.
            _imageInfoBuilder = imageInfoBuilder ?? _ImageInfoBuilder._imageInfoBuilder;
            // The pool may stay null; it is passed through to the builder unchanged on every
            // lookup.
            _asyncResourcePool = asyncResiurcePool;
        }

        public IImageInfo getImageInfo(string src)
        {
            return _imageInfoBuilder.buildImageInfo(src, _asyncResourcePool);
        }
    }
}

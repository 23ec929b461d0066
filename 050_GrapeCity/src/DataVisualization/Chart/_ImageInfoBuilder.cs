/*
 * Creates _ImageInfo objects through one shared static instance and registers each with a resource
 * pool when one is supplied.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageInfoBuilder : IImageInfoBuilder
    {
        public static readonly IImageInfoBuilder _imageInfoBuilder = new _ImageInfoBuilder();

        public IImageInfo buildImageInfo(string src, IAsyncResourcePool asyncResiurcePool)
        {
            // A src flagged by the null-or-empty check gives null, and no pool call is made.
            if (_NativeExtension._isNullOrEmptyString(src))
            {
                return null;
            }
            _ImageInfo imageInfo = new _ImageInfo(src);
            if (asyncResiurcePool != null)
            {
                // Because _ImageInfo loads synchronously, the pool's load completes with this same
                // object.
                asyncResiurcePool.load(imageInfo);
            }
            return imageInfo;
        }
    }
}

/*
 * Provides image info that is ready at once, with no real loading: _isCompleted reports true,
 * width and height are null, and Load calls the callback synchronously with the same object.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Image info that needs no loading.
    /// </summary>
    public class _ImageInfo : IAsyncResource, IImageInfo
    {
        public _ImageInfo(string src)
        {
            this.Source = src;
        }
        private string _src;
        public string Source
        {
            get { return _src; }
            private set { _src = value; }
        }
        public double? width
        {
            get { return null; }

        }
        public double? height
        {
            get { return null; }
        }


        public bool _isCompleted()
        {
            return true;
        }

        public void Load(AsyncResourceCompleteCallBack callback)
        {
            callback(this);
        }
    }
    public class _ImageInfoBuilder : IImageInfoBuilder
    {
        /// <summary>
        /// Shared instance; the builder keeps no state.
        /// </summary>
        public static readonly IImageInfoBuilder _imageInfoBuilder = new _ImageInfoBuilder();

        /// <summary>
        /// Returns null for a null or empty source; otherwise creates the info and, when a pool is
        /// given, hands it to the pool's load.
        /// </summary>
        public IImageInfo buildImageInfo(string src, IAsyncResourcePool asyncResiurcePool)
        {
            if (_NativeExtension._isNullOrEmptyString(src))
            {
                return null;
            }

            var res = new _ImageInfo(src);
            if (asyncResiurcePool != null)
            {
                asyncResiurcePool.load(res);
            }
            return res;
        }
    }
}

/*
 * Image description that counts as loaded at once, with no fetching and null width and height.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ImageInfo : IAsyncResource, IImageInfo
    {
        public _ImageInfo(string src)
        {
            this.src = src;
        }
        private string _src;
        public string src
        {
            get => _src;
            private set => _src = value;
        }
        public double? width => null;
        public double? height => null;
        public bool _isCompleted()
        {
            return true;
        }
        /// <summary>
        /// The callback runs synchronously, before _load returns.
        /// </summary>
        public void _load(AsyncResourceCompleteCallBack callback)
        {
            callback(this);
        }
    }
}

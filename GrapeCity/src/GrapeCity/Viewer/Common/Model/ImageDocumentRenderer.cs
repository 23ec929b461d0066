/*
 * Serves pages from a PageViewCache it is given: the page count is the cache count, and rendering
 * page i returns the cache indexer's result for i.
 */
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common.Model
{
    internal class ImageDocumentRenderer : IDocumentRenderer
    {
        private readonly PageViewCache _cache;

        public ImageDocumentRenderer(PageViewCache cache)
        {
            _cache = cache;
        }

        #region IDocumentRenderer implementation

        public int? PageCount
        {
            get { return _cache.Count; }
        }

        public PageView RenderPage(int index)
        {
            return _cache[index];
        }

        #endregion
    }
}

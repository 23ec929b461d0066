/*
 * Serves pages from the shared page cache through its indexer. PageCount reports the cache's
 * Count, not the document's page count.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class CachedDocumentRenderer : IDocumentRenderer
	{
		private readonly PageViewCache _cache;

		public CachedDocumentRenderer(PageViewCache cache)
		{
			_cache = cache;
		}

		public int? PageCount => _cache.Count;

		public PageView RenderPage(int index)
		{
			return _cache[index];
		}
	}
}

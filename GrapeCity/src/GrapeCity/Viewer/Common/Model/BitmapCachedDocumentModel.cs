/*
 * Wraps another page document and adds a bitmap cache of rendered pages, while search, text,
 * selection, pages and paper size are delegated to the source. Page counts are mirrored from the
 * source through Observe. Cache misses are rendered by OriginalDocRenderer, which
 * BitmapCachedRendererFactory assigns, so it must be set before the first page is fetched.
 */
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common.Model
{
	[DocumentRenderer(typeof(BitmapCachedRendererFactory))]
	public class BitmapCachedDocumentModel : DocumentModel, IPageDocument, IDisposable
	{
		public BitmapCachedDocumentModel(DocumentModel sourceModel)
		{
			if (sourceModel == null)
			{
				throw new ArgumentNullException("sourceModel");
			}
			// GetPage casts the source to IPageDocument, so this is checked up front.
			if (!(sourceModel is IPageDocument))
			{
				throw new ArgumentException("sourceModel must implement IPageDocument");
			}
			_sourceDoc = sourceModel;
			_sourceDoc.Observe(d => d.PageCount, null, c => PageCount = c);
			_sourceDoc.Observe(d => d.TotalPageCount, null, c => TotalPageCount = c);
			Cache = new PageViewCache(DefaultCacheSize);
			// The fetch handler depends on OriginalDocRenderer having been set by the renderer
			// factory.
			Cache.FetchItem += (sender, args) =>
			{
				args.Value = OriginalDocRenderer.RenderPage(args.Key).AsCachable(CacheFormat.Bitmap);
			};
			// Only CachedPageView values are disposed when they leave the cache.
			Cache.PurgeItem += (sender, args) =>
			{
				if (args.Node.Value is CachedPageView)
				{
					((IDisposable)args.Node.Value).Dispose();
				}
			};
		}

		public override IEnumerable<SearchResult> Find(FindOptions options, SearchResult startFrom)
		{
			return _sourceDoc.Find(options, startFrom);
		}

		public override string GetItemText(SearchResult result)
		{
			return _sourceDoc.GetItemText(result);
		}

		public override void SelectItems(int pageIndex, Rect frame, bool append)
		{
			_sourceDoc.SelectItems(pageIndex, frame, append);
		}

		public override Size PaperSize => _sourceDoc.PaperSize;

		/// <summary>
		/// Annotations belong to the wrapped document, not to this wrapper.
		/// </summary>
		public override DocumentModel AnnotationsDocument => _sourceDoc;

		private readonly DocumentModel _sourceDoc;

		/// <summary>
		/// This value is passed to PageViewCache as its size.
		/// </summary>
		private const int DefaultCacheSize = 8;

		/// <summary>
		/// クローンの対象となるドキュメント
		/// </summary>
		internal DocumentModel SourceDocument => _sourceDoc;

		/// <summary>
		/// クローンするための元となるドキュメントビューア
		/// </summary>
		internal IDocumentRenderer OriginalDocRenderer { get; set; }

		/// <summary>
		/// ビットマップページキャッシュ
		/// </summary>
		internal PageViewCache Cache { get; private set; }

		public DocumentModel.IPage GetPage(int pageIndex)
		{
			return ((IPageDocument)_sourceDoc).GetPage(pageIndex);
		}

		/// <summary>
		/// A second call finds Cache null and does nothing.
		/// </summary>
		public void Dispose()
		{
			PageViewCache cache = Cache;
			if (cache != null)
			{
				cache.PurgeAll();
			}
			Cache = null;
		}
	}
}

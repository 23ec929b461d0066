/*
 * Presents a source document with its pages rearranged by an IPageLayoutMapper, where each target
 * sheet holds one or more source pages, each placed by its own point transform. The constructor
 * subscribes to the source's page counts and bookmarks and keeps the target page counts, the
 * largest page size and the translated bookmark tree up to date; Dispose releases those
 * subscriptions. Search, selection, hit testing and clicks convert between target and source
 * (page, item) pairs through MapFromSource and FromTarget. Drawing goes through RendererFactory
 * and MultipageRenderer, whose PageViewImpl paints every source page of a sheet into its slot with
 * a GDI+ matrix, optionally with borders and a watermark.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.Model.PageSetup;

using JetBrains.Annotations;

using Point = GrapeCity.Viewer.Common.Point;
using Size = GrapeCity.Viewer.Common.Size;
using TocTreeNode = GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode;

namespace GrapeCity.ActiveReports.Viewer.Common.PageProcessor
{
	/// <summary>
	/// Represents a page layout in the document but not actual document.
	/// </summary>
	[DocumentRenderer(typeof(RendererFactory))]
	internal sealed class PageProcessorDocument : DocumentModel, IPageDocument, IInteractiveDocument, IDisposable
	{
		private readonly DocumentModel		_sourceDocument;
		private readonly IPageLayoutMapper	_layout;
		private readonly bool				_printBorders;

		/// <summary>
		/// Chains to the three-argument constructor so the subscriptions are set up, then replaces
		/// the default watermark with options loaded from the settings model.
		/// </summary>
		internal PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy, bool printBorders, WatermarkSettingsModel model)
			: this(sourceDocument, layoutStrategy, printBorders)
		{
			this._watermarkOptions = PrintSettingsMapper.LoadFrom(
				new WatermarkOptions(),
				 model);
		}
		/// <summary>
		/// Uses no borders and keeps the default, empty WatermarkOptions.
		/// </summary>
		internal PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy)
			: this(sourceDocument, layoutStrategy, false)
		{
		}
		public PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy, bool printBorders, WatermarkOptions watermarkOptions)
			: this(sourceDocument, layoutStrategy, printBorders)
		{
			this._watermarkOptions = watermarkOptions;
		}

		private readonly DisposablesCollection _disposables = new DisposablesCollection();
		private readonly WatermarkOptions _watermarkOptions = new WatermarkOptions();
		/// <summary>
		/// Inverted layout transforms keyed by source page index, filled lazily by HitTest and
		/// never cleared.
		/// </summary>
		private readonly Dictionary<int, IPointTransform> _cachedTransforms = new Dictionary<int, IPointTransform>();
		public PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy, bool printBorders)
		{
			if (sourceDocument == null)
				throw new ArgumentNullException(nameof(sourceDocument));

			this._sourceDocument = sourceDocument;
			this._layout = layoutStrategy;
			_printBorders = printBorders;

			// Captured by the PageCount observer so that each target page's size is folded into
			// MaxPageSize once. If the count grows from 2 to 5, only pages 2, 3 and 4 are
			// combined; a shrinking count never reduces MaxPageSize.
			var lastMaxPageIndex = 0;
			_disposables.Add(
				_sourceDocument.Observe(d => d.TotalPageCount, null, _ => RecalculatePageCount()),
				_sourceDocument.Observe(d => d.PageCount, null, _ => RecalculatePageCount()),
				this.Observe(d => d.PageCount, null, count =>
				{
					while (lastMaxPageIndex < count)
					{
						var sizeOfPage = _layout.GetPageSize(lastMaxPageIndex);
						SetBaseMaxPageSize(Combine(this.MaxPageSize, sizeOfPage));
						lastMaxPageIndex++;
					}
				}),
				_sourceDocument.Observe(d => d.Bookmarks, null, bb => Bookmarks = TranslateBookmarkNode(_sourceDocument.Bookmarks))
			);
		}

		public bool PrintBorders
		{
			get { return _printBorders; }
		}

		public DocumentModel SourceDocument
		{
			get { return this._sourceDocument; }
		}

		public override Size MaxPageSize
		{
			get { return base.MaxPageSize; }
			// MaxPageSize is derived only from page sizes, through SetBaseMaxPageSize, so outside
			// writes are rejected.
			set { throw new InvalidOperationException(); }
		}

		public override Size PaperSize
		{
			// Not supported.
			get { throw new NotSupportedException(); }
		}

		public WatermarkOptions Watermark
		{
			get { return this._watermarkOptions; }
		}

		/// <summary>
		/// The start position is converted to source coordinates, and each result from the lazy
		/// source search is mapped back to a target page and item index.
		/// </summary>
		public override IEnumerable<SearchResult> Find(FindOptions options, SearchResult startFrom)
		{
			var src = ToSourceDocument(startFrom);
			return _sourceDocument.Find(options, src).Select(result => FromSource(result));
		}

		public override string GetItemText(SearchResult result)
		{
			return _sourceDocument.GetItemText(ToSourceDocument(result));
		}

		public override void SelectItems(int pageIndex, Rect frame, bool append)
		{
			// Items come from MappedPage, so frame is compared with bounds already transformed
			// into sheet coordinates.
			var items = GetPage(pageIndex).GetItems().Where(i => i.Bounds.IntersectsWith(frame));
			// Appending needs a non-empty selection on the same page; otherwise the selection is
			// replaced.
			this.CurrentSelection = !CurrentSelection.IsEmpty && CurrentSelection.PageIndex == pageIndex && append
				? CurrentSelection.Append(items)
				: new DocumentSelection(pageIndex, items);
		}

		public IPage GetPage(int pageIndex)
		{
			// A new lightweight view is built on every call; nothing is cached.
			return new MappedPage(this, pageIndex);
		}

		private void SetBaseMaxPageSize(Size size)
		{
			base.MaxPageSize = size;
		}

		private static Size Combine(Size sz1, Size sz2)
		{
			// Takes the maximum of each dimension separately, so combining 8.5x11 with 11x8.5
			// gives 11x11.
			return new Size(Math.Max(sz1.Width, sz2.Width), Math.Max(sz1.Height, sz2.Height));
		}

		private void RecalculatePageCount()
		{
			// Nothing can be mapped until the source reports how many pages it has loaded.
			if (_sourceDocument.PageCount == null)
				return;

			var pageCount = _sourceDocument.PageCount.Value;
			// A null TotalPageCount makes this lifted comparison false, so an unknown total takes
			// the else branch.
			if (_sourceDocument.TotalPageCount <= pageCount)
			{
				TotalPageCount = PageCount = _layout.GetRequiredPageCount(pageCount);
			}
			else
			{
				// While the source is still loading, the total comes from the source total, or
				// from 1000000 when that is null, and PageCount comes from the mapper's full-page
				// count for the loaded source pages.
				TotalPageCount = _layout.GetRequiredPageCount(_sourceDocument.TotalPageCount ?? 1000000);
				PageCount = _layout.GetFullPageCount(pageCount);
			}
		}

		private TocTreeNode TranslateBookmarkNode(TocTreeNode root)
		{
			if (root == null)
				return null;

			var moved = TranslateBookmark(root);
			// Children are translated recursively as a lazy sequence passed to the new node.
			return new TocTreeNode(moved.Name, moved.Page, moved.Area, root.Kids.Select(node => TranslateBookmarkNode(node)));
		}

		private TocTreeNode TranslateBookmark(TocTreeNode bookmark)
		{
			// TocTreeNode pages are 1-based, the source page index is 0-based; a root node has
			// page 0 and stays on the first page.
			var originalPage = Math.Max(bookmark.Page - 1, 0);
			// Only the target page is used; item index 0 makes the item part of the result
			// irrelevant.
			var pageIndex = MapFromSource(originalPage, 0);
			var transform = _layout.GetTransform(originalPage);
			var topLeft = transform.Translate(new Point(bookmark.Area.Left, bookmark.Area.Top));
			var bottomRight = transform.Translate(new Point(bookmark.Area.Right, bookmark.Area.Bottom));
			// Building the rectangle from the union of the two transformed corners keeps width and
			// height non-negative even when the transform swaps the corners.
			var area = RectangleF.Union(new RectangleF((float)topLeft.X, (float)topLeft.Y, 0, 0), new RectangleF((float)bottomRight.X, (float)bottomRight.Y, 0, 0));
			// Clips the area to non-negative coordinates; an area lying wholly left of or above
			// the origin becomes empty.
			area.Intersect(new RectangleF(0, 0, float.MaxValue, float.MaxValue));
			// Converts the 0-based target page back to the 1-based page that TocTreeNode uses.
			return new TocTreeNode(bookmark.Name, pageIndex.Item1 + 1, area);
		}

		public void Dispose()
		{
			_disposables.Dispose();
		}

		private Tuple<int, int> MapFromSource(int pageIndex, int itemIndex)
		{
			// Finds the sheet that holds the source page, then its slot position in that sheet;
			// idx ends as the number of slots. If the page appears more than once, the last slot
			// wins, and if it is absent the position stays 0.
			var target = _layout.GetTargetPageIndex(pageIndex);
			var idx = 0;
			var modulo = 0;
			foreach (var sourcePage in _layout.GetPageLayout(target))
			{
				if (sourcePage.PageIndex == pageIndex)
					modulo = idx;

				idx++;
			}

			// Interleaves items from all slots: with 2 slots, item 3 of the page in slot 1 becomes
			// 2*3+1 = 7.
			return Tuple.New(target, idx * itemIndex + modulo);
		}

		private Tuple<int, int> FromTarget(int pageIndex, int itemIndex)
		{
			// Undoes MapFromSource: on a 2-slot sheet, item 7 gives slot 7 % 2 = 1 and source item
			// 7 / 2 = 3.
			var itemsPerPage = _layout.GetPageLayout(pageIndex).Count();
			var modulo = itemIndex % itemsPerPage;
			return Tuple.New(_layout.GetPageLayout(pageIndex).ElementAt(modulo).PageIndex, itemIndex / itemsPerPage);
		}

		private SearchResult FromSource(SearchResult r)
		{
			// The BeforeBegin and PastEnd sentinels carry no page and pass through unchanged.
			if (r == SearchResult.BeforeBegin || r == SearchResult.PastEnd)
				return r;

			var res = MapFromSource(r.PageIndex, r.ItemIndex);
			return SearchResult.Create(res.Item1, res.Item2, r.Range);
		}

		private SearchResult ToSourceDocument(SearchResult r)
		{
			if (r == SearchResult.BeforeBegin || r == SearchResult.PastEnd)
				return r;

			var res = FromTarget(r.PageIndex, r.ItemIndex);
			return SearchResult.Create(res.Item1, res.Item2, r.Range);
		}

		public HitTestInfoBase HitTest(int pageIndex, float x, float y)
		{
			var src = _sourceDocument as IInteractiveDocument;

			// The slots of the sheet that contain the point; when several overlap, the first one
			// is used.
			var target = _layout.GetPageLayout(pageIndex).Where(item => item.Rect.Contains(x, y));
			if (src != null && target.Any())
			{
				var sourcePageIndex = target.First().PageIndex;
				// The page must already be loaded; if the source PageCount is null this comparison
				// is false and the result is Empty.
				if (sourcePageIndex >= 0 && sourcePageIndex < _sourceDocument.PageCount)
				{
					if (!_cachedTransforms.TryGetValue(sourcePageIndex, out var transform))
					{
						var sourceTransform = _layout.GetTransform(sourcePageIndex);
						// The layout transform maps source coordinates onto the sheet, so its
						// inverse takes the clicked sheet point back into the source page.
						_cachedTransforms.Add(sourcePageIndex, transform = MultiPageLayout.Invert(sourceTransform));
					}
					var p = transform.Translate(new Point(x, y)).ToSystem();
					return src.HitTest(sourcePageIndex, p.X, p.Y);
				}
			}

			return HitTestInfoBase.Empty;
		}

		public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
		{
			var src = _sourceDocument as IInteractiveDocument;
			// The source resolves the click in its own page coordinates, so a bookmark target it
			// returns must be moved onto the sheet.
			var res = src != null ? src.ProcessOnClick(hitTest, errorHandler) : ChangeResult.Empty;
			var action = res.Action as BookmarkAction;
			if (res.ChangeType == ChangeType.Action && action != null)
			{
				// Transform back to target page
				var sample = new TocTreeNode("dummy", action.TargetPage + 1, action.TargetArea.ToSystem());
				// Wrapping the target in a 1-based TocTreeNode reuses the bookmark translation for
				// both the page and the area.
				var translated = TranslateBookmark(sample);
				var nAction = new BookmarkAction(translated.Page - 1 /*internal*/, (Rect)translated.Area);
				res = new ChangeResult(res.ChangeType, nAction);
			}

			return res;
		}

		public string GetTooltipText(HitTestInfoBase hitTest)
		{
			// No tooltip text is produced for any hit.
			return string.Empty;
		}

		/// <summary>
		/// Inside this class the nested Tuple types are the ones that Tuple.New and Tuple&lt;int,
		/// int&gt; resolve to.
		/// </summary>
		private static class Tuple
		{
			[NotNull]
			public static Tuple<T1, T2> New<T1, T2>(T1 t1, T2 t2)
			{
				return new Tuple<T1, T2>(t1, t2);
			}
		}

		[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
		private class Tuple<T1, T2>
		{
			public readonly T1 Item1;
			public readonly T2 Item2;

			public Tuple(T1 t1, T2 t2)
			{
				Item1 = t1;
				Item2 = t2;
			}
		}

		private sealed class MultipageRenderer : IDocumentRenderer
		{
			private readonly Func<int, PageView> _renderPage;

			public MultipageRenderer(IApplicationContext context, PageProcessorDocument doc, DeviceKind device)
			{
				var sourceDocument = doc.SourceDocument;
				var baseRenderer = context.CreateRenderer(sourceDocument, device);
				var annoRenderer = CreateAnnoRenderer(sourceDocument);
				var layoutStrategy = doc._layout;
				// Each RenderPage call builds a fresh PageViewImpl. Source indices at or past the
				// loaded page count, or any index while that count is null, render as null, and
				// Render skips them.
				_renderPage = pageIndex =>
					new PageViewImpl(
						layoutStrategy,
						pageIndex,
						i => i < sourceDocument.PageCount ? baseRenderer.RenderPage(i) : null,
						i => i < sourceDocument.PageCount && annoRenderer != null ? annoRenderer.RenderPage(i) : null,
						doc.PrintBorders, doc._watermarkOptions);
			}

			private static IDocumentRenderer CreateAnnoRenderer(DocumentModel documentModel)
			{
				SectionDocumentModel sectionDocument = null;

				// The annotations document is taken either directly as a section document or from
				// one level inside an interactive document; in any other case no annotation
				// renderer is made.
				if (documentModel.AnnotationsDocument is SectionDocumentModel)
					sectionDocument = (SectionDocumentModel)documentModel.AnnotationsDocument;
				else if (documentModel.AnnotationsDocument is InteractiveDocumentModel)
					sectionDocument = (SectionDocumentModel)documentModel.AnnotationsDocument.AnnotationsDocument;

				if (sectionDocument == null)
					return null;

				return GrapeCity.ActiveReports.Viewer.Common.Rdf.RdfDocumentRenderer.CreateAnnoRenderer(sectionDocument);
			}

			/// <summary>
			/// The renderer reports no page count of its own.
			/// </summary>
			public int? PageCount => null;

			public PageView RenderPage(int pageIndex)
			{
				return _renderPage(pageIndex);
			}
		}

		[UsedImplicitly]
		private class RendererFactory : IDocumentRendererFactory
		{
			public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
			{
				// Without an explicit device, rendering targets the screen.
				return Create(context, document, DeviceKind.Screen);
			}

			public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
			{
				var doc = (PageProcessorDocument)document;
				if (doc == null)
					throw new ArgumentException("Expected instance of PageProcessorDocument", nameof(document));

				return new MultipageRenderer(context, doc, device);
			}
		}

		private class MappedPage : IPage
		{
			private readonly PageProcessorDocument _document;
			private readonly int _pageIndex;

			public MappedPage(PageProcessorDocument document, int pageIndex)
			{
				_document = document;
				_pageIndex = pageIndex;
			}

			public PaperInfo PaperInfo
			{
				get
				{
					// The paper size and the landscape flag both come from the mapper for this
					// target page.
					return new PaperInfo(_document._layout.GetPageSize(_pageIndex), _document._layout.GetPageOrientation(_pageIndex) == Orientation.Landscape);
				}
			}

			public IList<IPageItem> GetItems()
			{
				var sourceDoc = _document.SourceDocument as IPageDocument;
				// A source without page items yields an empty, read-only list.
				if (sourceDoc == null)
					return new List<IPageItem>().AsReadOnly();

				// For each slot holding a loaded source page, every item is given its interleaved
				// target index and sheet-space bounds, then wrapped. Items that are neither text
				// nor images drop out through the null filter.
				return _document._layout.GetPageLayout(_pageIndex)
						.Select(layoutItem => new { layoutItem.PageIndex })
						.Where(by => by.PageIndex >= 0 && by.PageIndex < _document._sourceDocument.PageCount)
						.Select(by => new { by.PageIndex, Page = sourceDoc.GetPage(by.PageIndex) })
						.Select(by => new { @by.PageIndex, @by.Page, Transform = _document._layout.GetTransform(by.PageIndex) })
						.SelectMany(by => by.Page.GetItems(), (by, pi) => new { By = by, pi })
						.Select(by => new { @by, TargetIndex = _document.MapFromSource(@by.By.PageIndex, @by.pi.ItemIndex).Item2 })
						.Select(by => new { @by, Bounds = TransformBounds(@by.@by.pi.Bounds, @by.@by.By.Transform) })
						.Select(by => WrapPageItem(by.@by.@by.pi, by.@by.TargetIndex, by.Bounds))
						.Where(item => item != null)
						.ToList();
			}

			private static Rect TransformBounds(Rect itemBounds, IPointTransform matrix)
			{
				// Both corners go through the transform, and the union orders them: corners mapped
				// to (10,5) and (2,1) give a rectangle at (2,1) of size 8x4.
				var transformedLocationStart = matrix.Translate(itemBounds.Location);
				var transformedLocationEnd = matrix.Translate(itemBounds.Location + itemBounds.Size);
				return Rect.Union(new Rect(transformedLocationStart, Size.Empty), new Rect(transformedLocationEnd, Size.Empty));
			}

			private static IPageItem WrapPageItem(IPageItem item, int itemIndex, Rect transformedBounds)
			{
				// Text is copied into the wrapper, while images keep a reference to the source
				// item.
				var textItem = item as TextItem;
				if (textItem != null)
					return new MappedTextItem(itemIndex, transformedBounds, textItem.Text);

				var imageItem = item as IImageItem;
				if (imageItem != null)
					return new MappedImageItem(itemIndex, transformedBounds, imageItem);

				return null;
			}

			public IPageItem GetItem(int itemIndex)
			{
				// Map index to source index.
				var srcDocument = (IPageDocument)_document.SourceDocument;
				var targetInfo = _document.FromTarget(_pageIndex, itemIndex);

				var sourcePageIndex = targetInfo.Item1;
				var baseItem = srcDocument.GetPage(sourcePageIndex).GetItem(targetInfo.Item2);

				var transform = _document._layout.GetTransform(sourcePageIndex);
				var transformedBounds = TransformBounds(baseItem.Bounds, transform);
				return WrapPageItem(baseItem, itemIndex, transformedBounds);
			}

			private class MappedTextItem : TextItem
			{
				private readonly string _text;
				public MappedTextItem(int itemIndex, Rect bounds, string text)
					: base(itemIndex, bounds)
				{
					_text = text;
				}

				public override string Text
				{
					get { return _text; }
				}
			}

			/// <summary>
			/// Only the bounds and index are replaced; the bitmap is fetched from the source item
			/// at the requested resolution.
			/// </summary>
			private class MappedImageItem : IImageItem, IPageItem
			{
				private readonly int _itemIndex;
				private readonly Rect _bounds;
				private readonly IImageItem _source;

				public MappedImageItem(int itemIndex, Rect bounds, IImageItem source)
				{
					_itemIndex = itemIndex;
					_bounds = bounds;
					_source = source;
				}

				public int ItemIndex
				{
					get { return _itemIndex; }
				}

				public Rect Bounds
				{
					get { return _bounds; }
				}

				public IDisposable GetImage(float dpiX, float dpiY)
				{
					return _source.GetImage(dpiX, dpiY);
				}
			}
		}

		internal class PageViewImpl : GraphicsPageView, IOrientedPageView
		{
			private readonly IPageLayoutMapper _ls;
			private readonly bool _printBorders;
			private readonly int _pageIndex;
			private readonly Func<int, PageView> _renderPage;
			private readonly Func<int, PageView> _renderAnnotationPage;
			private readonly WatermarkOptions _watermarkOptions;
			public PageViewImpl(IPageLayoutMapper ls, int pageIndex,
					Func<int, PageView> renderPage, Func<int, PageView> renderAnnotationPage, bool printBorders, WatermarkOptions watermarkOptions)
				: base(DeviceKind.Paper)
			{
				this._ls = ls;
				this._printBorders = printBorders;
				this._pageIndex = pageIndex;
				this._watermarkOptions = watermarkOptions;
				this._renderPage = renderPage;
				this._renderAnnotationPage = renderAnnotationPage;
			}
			/// <summary>
			/// Gets the page orientation.
			/// </summary>
			/// <param name="pageIndex">The zero-based page index.</param>
			public Orientation GetPageOrientation(int pageIndex)
			{
				return this._ls.GetPageOrientation(pageIndex);
			}

			/// <summary>
			/// The mapper gives the size of the whole sheet, not of any single source page.
			/// </summary>
			public override Size Size => this._ls.GetPageSize(this._pageIndex);

			public override void Render(Graphics graphics)
			{
				// Page sizes are multiplied by this factor: 100 for printer graphics, whose
				// default unit is a hundredth of an inch, and the device DPI otherwise.
				var scaleFactor = PrinterGraphicsExtensions.IsPrinter(graphics)
					? new Size(100, 100) : new Size(graphics.DpiX, graphics.DpiY);
				// The caller's transform is kept so that each slot starts from it rather than from
				// the previous slot's matrix.
				var transform = graphics.Transform;

				// The watermark is drawn under the pages unless DrawOver is set, in which case it
				// is drawn after them.
				if (_watermarkOptions != null && !string.IsNullOrEmpty(_watermarkOptions.Title)
					&& !_watermarkOptions.DrawOver)
					DrawWatermark(_watermarkOptions, graphics, _ls.GetPageSize(_pageIndex).Scale(scaleFactor.Width, scaleFactor.Height));

				foreach (var layoutItem in this._ls.GetPageLayout(this._pageIndex))
				{
					var baseRenderer = this._renderPage(layoutItem.PageIndex) as IGraphicsRenderer;
					if (baseRenderer != null)
					{
						var tx = MatrixFrom(this._ls.GetTransform(layoutItem.PageIndex), scaleFactor);

						// Appending applies the slot placement first and the caller's transform
						// after it.
						tx.Multiply(transform, MatrixOrder.Append);
						graphics.Transform = tx;
						baseRenderer.Render(graphics);

						if (this._renderAnnotationPage(layoutItem.PageIndex) is IGraphicsRenderer annotationRenderer)
							annotationRenderer.Render(graphics);

						if (this._printBorders)
						{
							// Drawn while the slot matrix is still active, so the border traces
							// that source page's own outline at its placed position.
							var border = Rectangle.Ceiling(new Rect(Point.Empty,
																layoutItem.PageSize).Scale(scaleFactor.Width, scaleFactor.Height).ToSystem());
							graphics.DrawRectangle(Pens.Black, border);
						}
						graphics.Transform = transform;
					}
				}
				if (_watermarkOptions != null && !string.IsNullOrEmpty(_watermarkOptions.Title)
					&& _watermarkOptions.DrawOver)
					DrawWatermark(_watermarkOptions, graphics, _ls.GetPageSize(_pageIndex).Scale(scaleFactor.Width, scaleFactor.Height));
			}
			private static void DrawWatermark(WatermarkOptions watermarkOptions, Graphics graphics, Size pageSize)
			{
				var strFormat = new StringFormat()
				{
					Alignment = StringAlignment.Center,
					LineAlignment = StringAlignment.Center,
				};
				Matrix graphicsTransform = graphics.Transform;

				Matrix matrix = graphicsTransform.Clone();
				// Rotating about the page center keeps the text centered. Using 360 minus the
				// angle turns it counter-clockwise in y-down coordinates, so an angle of 45
				// rotates by 315.
				PointF rotCenter = (pageSize * 0.5).ToSystem().ToPointF();
				matrix.RotateAt(360F - watermarkOptions.Angle, rotCenter, MatrixOrder.Prepend);
				// The clip limits the rotated text to the sheet; the caller's clip is restored
				// after the watermark is drawn.
				var savedState = graphics.Save();
				// The clip rectangle is set before the rotated matrix is applied, so it stays
				// aligned with the unrotated page.
				graphics.SetClip(new RectangleF(System.Drawing.Point.Empty, pageSize.ToSystem()));
				graphics.Transform = matrix;
				using (var brush = new SolidBrush(watermarkOptions.Color))
					graphics.DrawString(watermarkOptions.Title, watermarkOptions.Font.ToGdi(),
						brush,
						new RectangleF(PointF.Empty, pageSize.ToSystem()), strFormat);

				graphics.Restore(savedState);
				// Reassigns the caller's transform after the saved graphics state is restored.
				graphics.Transform = graphicsTransform;
			}
			/// <summary>
			/// Recovers an affine matrix from the images of (0,0), (1,0) and (0,1). For a transform
			/// mapping (x,y) to (0.5x+4, 0.5y), the linear elements are 0.5, 0, 0, 0.5, and the
			/// offset is (4*scale, 0). Only the offset is multiplied by the scale.
			/// </summary>
			private static Matrix MatrixFrom(IPointTransform transform, Size scaleOffset)
			{
				var p0 = transform.Translate(new Point(0, 0));
				var p1 = transform.Translate(new Point(1, 0));
				var p2 = transform.Translate(new Point(0, 1));

				var x0 = p0.X;
				var y0 = p0.Y;
				var xx = p1.X - x0;
				var xy = p1.Y - y0;
				var yy = p2.X - x0;
				var yx = p2.Y - y0;

				return new Matrix(
					(float)xx,
					(float)xy,
					(float)yy,
					(float)yx,
					(float)(x0 * scaleOffset.Width),
					(float)(y0 * scaleOffset.Height));
			}
			public Orientation? Orientation => this._ls.GetPageOrientation(this._pageIndex);
		}
	}
}

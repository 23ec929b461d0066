/*
 * Presents a source document re-laid onto different physical pages: an IPageLayoutMapper places
 * one or more source pages, each with its own point transform, onto every target page. Observers
 * on the source and on this document recompute the page counts, the maximum page size and the
 * bookmarks, and Dispose releases those subscriptions. Search results, selections, page items, hit
 * tests and bookmark clicks are converted between target and source page indices, item indices and
 * coordinates. MultipageRenderer draws the pages by building a PageViewImpl per target page. Each
 * view paints every placed source page with its annotations, optional borders and a watermark
 * beneath or above them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using TocTreeNode = GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Text;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.Model.PageSetup;
using Font = GrapeCity.ActiveReports.Drawing.FontInfo;
using Size = GrapeCity.Viewer.Common.Size;
using Point = GrapeCity.Viewer.Common.Point;

namespace GrapeCity.ActiveReports.Viewer.Common.PageProcessor
{
    /// <summary>
    /// Ties this document type to RendererFactory, so renderers created for it come from
    /// MultipageRenderer rather than from the source document's own renderer.
    /// </summary>
    [DocumentRenderer(typeof(PageProcessorDocument.RendererFactory))]
    internal sealed class PageProcessorDocument : DocumentModel, IPageDocument, IInteractiveDocument, IDisposable
    {
        /// <summary>
        /// Holds the observer subscriptions made in the constructor; Dispose releases them all at
        /// once.
        /// </summary>
        private readonly DisposablesCollection _disposables = new DisposablesCollection();
        private readonly DocumentModel _sourceDocument;
        private readonly IPageLayoutMapper _layout;
        private readonly bool _printBorders;
        /// <summary>
        /// Default options used when a constructor receives no watermark settings.
        /// </summary>
        private readonly WatermarkOptions _watermarkOptions = new WatermarkOptions();
        /// <summary>
        /// Inverse layout transforms keyed by source page index, filled lazily by HitTest and never
        /// cleared, so it relies on the layout giving a source page the same transform for the life
        /// of this document.
        /// </summary>
        private readonly Dictionary<int,IPointTransform> _cachedTransforms = new Dictionary<int, IPointTransform>();

        internal PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy, bool printBorders,
            WatermarkSettingsModel model)
            : this(sourceDocument, layoutStrategy, printBorders)
        {
            // Replaces the field initializer's default with options loaded from the model, after
            // the chained constructor has already subscribed the observers.
            _watermarkOptions = new WatermarkOptions().LoadFrom(model);
        }

        internal PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy)
            : this(sourceDocument, layoutStrategy, false)
        {
        }

        public PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy, bool printBorders, WatermarkOptions watermarkOptions)
            : this(sourceDocument, layoutStrategy, printBorders)
        {
            // May be null; PageViewImpl tests for null before drawing any watermark.
            _watermarkOptions = watermarkOptions;
        }

        public PageProcessorDocument(DocumentModel sourceDocument, IPageLayoutMapper layoutStrategy, bool printBorders)
        {
            if (sourceDocument == null)
            {
                throw new ArgumentNullException("sourceDocument");
            }

            _sourceDocument = sourceDocument;
            _layout = layoutStrategy;
            _printBorders = printBorders;

            // Counts how many target pages have already been folded into MaxPageSize; the
            // PageCount observer captures it, so each page size is combined once even when the
            // count is reported again.
            int lastMaxPageIndex = 0;
            // Source page-count changes refresh this document's counts, growth of this document's
            // PageCount widens MaxPageSize, and source bookmark changes rebuild the translated
            // bookmark tree.
            _disposables.Add(
                _sourceDocument.Observe(d => d.TotalPageCount, null, _ => RecalculatePageCount()),
                _sourceDocument.Observe(d => d.PageCount, null, _ => RecalculatePageCount()),
                this.Observe(d => d.PageCount, null, count =>
                {
                    while (lastMaxPageIndex < count)
                    {
                        var paperSize = _layout.GetPageSize(lastMaxPageIndex);
                        // Takes the larger width and the larger height separately, e.g. a 8.5x11
                        // page followed by a 11x8.5 page gives 11x11.
                        SetBaseMaxPageSize(Combine(MaxPageSize, paperSize));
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
            get { return _sourceDocument; }
        }

        public override Size MaxPageSize
        {
            get { return base.MaxPageSize; }
            // MaxPageSize changes only through the PageCount observer via SetBaseMaxPageSize and
            // only grows; assignment from outside is rejected.
            set { throw new InvalidOperationException(); }
        }

        public WatermarkOptions Watermark
        {
            get { return _watermarkOptions; }
        }

        public override IEnumerable<SearchResult> Find(FindOptions options, SearchResult startFrom)
        {
            // The start position is converted to source page and item indices, the source performs
            // the search, and each hit is mapped back to target indices as the lazy sequence is
            // enumerated.
            var sourceStart = ToSourceDocument(startFrom);
            return _sourceDocument.Find(options, sourceStart).Select(result => FromSource(result));
        }

        public override string GetItemText(SearchResult result)
        {
            return _sourceDocument.GetItemText(ToSourceDocument(result));
        }

        public override void SelectItems(int pageIndex, Rect frame, bool append)
        {
            var items = GetPage(pageIndex).GetItems().Where(i => i.Bounds.IntersectsWith(frame));
            // Appends only when append is requested and an existing non-empty selection lies on
            // the same page; otherwise the intersecting items replace the selection.
            CurrentSelection = !CurrentSelection.IsEmpty && CurrentSelection.PageIndex == pageIndex && append
                ? CurrentSelection.Append(items)
                : new DocumentSelection(pageIndex, items);
        }

        public IPage GetPage(int pageIndex)
        {
            // Builds a new lightweight wrapper on every call; nothing is cached, so items are
            // recomputed from the source each time.
            return new MappedPage(this, pageIndex);
        }

        private void SetBaseMaxPageSize(Size size)
        {
            base.MaxPageSize = size;
        }

        private static Size Combine(Size sz1, Size sz2)
        {
            return new Size(Math.Max(sz1.Width, sz2.Width), Math.Max(sz1.Height, sz2.Height));
        }

        private void RecalculatePageCount()
        {
            // Nothing is updated until the source reports how many of its pages are available.
            if (_sourceDocument.PageCount == null)
            {
                return;
            }

            int sourcePageCount = _sourceDocument.PageCount.Value;
            // TotalPageCount is nullable, so when the source total is unknown this comparison is
            // false and the else branch runs with the fallback value.
            if (sourcePageCount >= _sourceDocument.TotalPageCount)
            {
                // All source pages are available, so the available and total target counts are the
                // same.
                TotalPageCount = PageCount = _layout.GetRequiredPageCount(sourcePageCount);
            }
            else
            {
                TotalPageCount = _layout.GetRequiredPageCount(_sourceDocument.TotalPageCount ?? 1000000);
                // While the source is still producing pages, the available count comes from
                // GetFullPageCount and may be lower than the total.
                PageCount = _layout.GetFullPageCount(sourcePageCount);
            }
        }

        private TocTreeNode TranslateBookmarkNode(TocTreeNode root)
        {
            if (root == null)
            {
                return null;
            }

            // The node itself is translated too, then its children are translated recursively into
            // a new tree; the source tree is not modified.
            var newRoot = TranslateBookmark(root);
            return new TocTreeNode(newRoot.Name, newRoot.Page, newRoot.Area,
                root.Kids.Select(node => TranslateBookmarkNode(node)));
        }

        private TocTreeNode TranslateBookmark(TocTreeNode bookmark)
        {
            // Bookmark pages are 1-based; a root node has page 0 and stays on the first page.
            int page = Math.Max(bookmark.Page - 1, 0);
            // Item index 0 is passed only to obtain the target page that holds this source page.
            var target = MapFromSource(page, 0);
            var transform = _layout.GetTransform(page);
            var left = transform.Translate(new Point(bookmark.Area.Left, bookmark.Area.Top));
            var right = transform.Translate(new Point(bookmark.Area.Right, bookmark.Area.Bottom));

            // Building the rectangle from two zero-size rectangles normalizes it, so the result
            // stays valid even when the transform swaps or mirrors the corners.
            var area = RectangleF.Union(new RectangleF((float)left.X, (float)left.Y, 0, 0), new RectangleF((float)right.X, (float)right.Y, 0, 0));
            // Clamps negative coordinates to zero, e.g. corners (-5,10) and (20,3) give
            // (-5,3,25,7) after the union and (0,3,20,7) after the intersection.
            area.Intersect(new RectangleF(0, 0, float.MaxValue, float.MaxValue));

            // Converts the 0-based target page back to the 1-based page numbering bookmarks use.
            return new TocTreeNode(bookmark.Name, target.Item1 + 1, area);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Returns the target page holding a source page and the target item index. The index
        /// interleaves the items of all slots on that page: slot count times the source item index,
        /// plus the slot of the source page. If the source page appears in several slots, the last
        /// one wins.
        /// </summary>
        Tuple<int, int> MapFromSource(int pageIndex, int itemIndex)
        {
            var targetPage = _layout.GetTargetPageIndex(pageIndex);
            int sourceIndex = 0;
            int position = 0;
            foreach (var layoutItem in _layout.GetPageLayout(targetPage))
            {
                if (layoutItem.PageIndex == pageIndex)
                {
                    position = sourceIndex;
                }

                sourceIndex++;
            }

            // With two slots and the source page in slot 1, source item 3 becomes target item
            // 2*3+1 = 7.
            return Tuple.New(targetPage, sourceIndex*itemIndex + position);
        }

        /// <summary>
        /// Inverse of MapFromSource: the remainder picks the slot and so the source page, the
        /// quotient is the item index on that page, e.g. with two slots target item 7 gives slot 1
        /// and source item 3.
        /// </summary>
        Tuple<int, int> FromTarget(int pageIndex, int itemIndex)
        {
            var count = _layout.GetPageLayout(pageIndex).Count();
            var posOnPage = itemIndex%count;
            int sourcePage = _layout.GetPageLayout(pageIndex).ElementAt(posOnPage).PageIndex;
            int itemOnPage = itemIndex/count;
            return Tuple.New(sourcePage, itemOnPage);
        }

        private SearchResult FromSource(SearchResult r)
        {
            // The sentinels carry no page position and pass through unchanged.
            if (r == SearchResult.BeforeBegin || r == SearchResult.PastEnd)
                return r;
            var mapped = MapFromSource(r.PageIndex, r.ItemIndex);
            return SearchResult.Create(mapped.Item1, mapped.Item2, r.Range);
        }

        private SearchResult ToSourceDocument(SearchResult r)
        {
            if (r == SearchResult.BeforeBegin || r == SearchResult.PastEnd)
                return r;
            var mapped = FromTarget(r.PageIndex, r.ItemIndex);
            return SearchResult.Create(mapped.Item1, mapped.Item2, r.Range);
        }

        public HitTestInfoBase HitTest(int pageIndex, float x, float y)
        {
            var sourceInteractive = _sourceDocument as IInteractiveDocument;
            // The point is in target page coordinates; when slots overlap, the first slot
            // containing it is used.
            var items = _layout.GetPageLayout(pageIndex).Where(item => item.Rect.Contains(x, y));
            if (sourceInteractive != null && items.Any())
            {
                var page = items.First().PageIndex;
                // A slot may reference a page the source has not produced yet; when the source
                // count is null this comparison is false and the hit test is empty.
                if (page >= 0 && page < _sourceDocument.PageCount)
                {
                    if (!_cachedTransforms.TryGetValue(page, out IPointTransform transform))
                    {
                        var src = _layout.GetTransform(page);
                        // The layout transform maps source to target coordinates, so its inverse
                        // turns the clicked point back into source page coordinates.
                        _cachedTransforms.Add(page, transform = PageTransformMath.Invert(src));
                    }

                    var p = transform.Translate(new Point(x, y)).ToSystem();
                    return sourceInteractive.HitTest(page, p.X, p.Y);
                }
            }
            return HitTestInfoBase.Empty;
        }
        
        public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
        {
            var sourceInteractive = _sourceDocument as IInteractiveDocument;
            var result = sourceInteractive != null
                ? sourceInteractive.ProcessOnClick(hitTest, errorHandler)
                : ChangeResult.Empty;

            // Only bookmark jumps need remapping, because their target page and area refer to
            // source coordinates.
            var action = result.Action as BookmarkAction;
            if (result.ChangeType == ChangeType.Action && action != null)
            {
                // The 0-based target page is shifted to the 1-based page numbers TranslateBookmark
                // expects and shifted back below; the node name is never read.
                var bb = TranslateBookmark(new TocTreeNode("dummy", action.TargetPage + 1, action.TargetArea.ToSystem()));
                BookmarkAction mappedAction = new BookmarkAction(bb.Page - 1, (Rect)bb.Area);
                result = new ChangeResult(result.ChangeType, mappedAction);
            }
            return result;
        }

        public string GetTooltipText(HitTestInfoBase hitTest)
        {
            // Tooltips are not supported for mapped pages; every hit returns an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Renders target pages by composing page views from the source document's renderer and,
        /// when one exists, its annotation renderer.
        /// </summary>
        private sealed class MultipageRenderer : IDocumentRenderer
        {
            private readonly Func<int, PageView> _renderPage; 
            public MultipageRenderer(IApplicationContext context, PageProcessorDocument doc, DeviceKind device)
            {
                var baseRenderer = context.CreateRenderer(doc.SourceDocument, device);
                var annoRenderer = CreateAnnoRenderer(doc.SourceDocument);

                var layoutStrategy = doc._layout;
                // The callbacks return null for source pages beyond the current source count,
                // including when that count is null, so empty slots are skipped when drawing.
                _renderPage = pageIndex =>
                    new PageViewImpl(layoutStrategy, pageIndex,
                        i => i < doc.SourceDocument.PageCount ? baseRenderer.RenderPage(i) : null,
                        i => (i < doc.SourceDocument.PageCount && annoRenderer != null) ? annoRenderer.RenderPage(i) : null,
                        doc.PrintBorders, doc._watermarkOptions);
            }

            private static IDocumentRenderer CreateAnnoRenderer(DocumentModel documentModel)
            {
                // Uses the annotations document directly when it is a model, or the inner document
                // when it is a container; in any other case there are no annotations to draw.
                Internal.AnnotationsDocumentModel annoDoc = 
                    documentModel.AnnotationsDocument is Internal.AnnotationsDocumentModel ? 
                        (Internal.AnnotationsDocumentModel)documentModel.AnnotationsDocument :
                    documentModel.AnnotationsDocument is Internal.AnnotationsContainerDocument ?
                        (Internal.AnnotationsDocumentModel)documentModel.AnnotationsDocument.AnnotationsDocument :
                    null;
                if (annoDoc == null)
                {
                    return null;
                }
                return Rdf.RdfDocumentRenderer.CreateAnnoRenderer(annoDoc);
            }

            /// <summary>
            /// Reports no page count; callers take the count from the document instead.
            /// </summary>
            public int? PageCount
            {
                get { return null; }
            }

            public PageView RenderPage(int pageIndex)
            {
                return _renderPage(pageIndex);
            }
        }

        /// <summary>
        /// Minimal immutable pair used for the page and item index results of the mapping methods.
        /// </summary>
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

        /// <summary>
        /// The factory method lets the pair's type arguments be inferred from its arguments.
        /// </summary>
        private static class Tuple
        {
            public static Tuple<T1, T2> New<T1,T2>(T1 t1, T2 t2)
            {
                return new Tuple<T1, T2>(t1, t2);
            }
        }

        private class RendererFactory : IDocumentRendererFactory
        {
            /// <summary>
            /// Without an explicit device the renderer draws for the screen.
            /// </summary>
            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document)
            {
                return Create(context, document, DeviceKind.Screen);
            }

            public IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device)
            {
                var multi = (PageProcessorDocument)document;
                if (multi == null)
                {
                    throw new ArgumentException("Expected instance of PageProcessorDocument", "document");
                }
                return new MultipageRenderer(context, multi, device);
            }
        }

        /// <summary>
        /// One target page seen as a page of items. Item bounds are moved into target coordinates
        /// and item indices are remapped so they stay consistent with MapFromSource and FromTarget.
        /// </summary>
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
                    return new PaperInfo(_document._layout.GetPageSize(_pageIndex),
                        _document._layout.GetPageOrientation(_pageIndex) == Orientation.Landscape);
                }
            }

            public IList<IPageItem> GetItems()
            {
                // A source that exposes no page items yields an empty read-only list.
                var sourceDoc = _document.SourceDocument as IPageDocument;
                if (sourceDoc == null)
                {
                    return new List<IPageItem>().AsReadOnly();
                }

                // For each slot with a valid source page, every source item is remapped and its
                // bounds transformed; items that are neither text nor images are dropped.
                return (from layoutItem in _document._layout.GetPageLayout(_pageIndex)
                    let pageIndex = layoutItem.PageIndex
                    where pageIndex >= 0 && pageIndex < _document._sourceDocument.PageCount
                    let page = sourceDoc.GetPage(pageIndex)
                    let transform = _document._layout.GetTransform(pageIndex)
                    from pi in page.GetItems()
                    let targetItemIndex = _document.MapFromSource(pageIndex, pi.ItemIndex).Item2
                    let bounds = TransformBounds(pi.Bounds, transform)
                    select WrapPageItem(pi, targetItemIndex, bounds))
                    .Where(item => item != null).ToList();
            }

            private static Rect TransformBounds(Rect itemBounds, IPointTransform matrix)
            {
                // Transforms the two opposite corners and rebuilds a normalized rectangle, so
                // rotation or mirroring in the layout still gives a positive size.
                var topLeft = matrix.Translate(itemBounds.Location);
                var bottomright = matrix.Translate(itemBounds.Location + itemBounds.Size);
                return Rect.Union(new Rect(topLeft, Size.Empty), new Rect(bottomright, Size.Empty));
            }

            /// <summary>
            /// Text items are copied with their text and image items are wrapped; any other kind
            /// returns null.
            /// </summary>
            private static IPageItem WrapPageItem(IPageItem item, int itemIndex, Rect transformedBounds)
            {
                TextItem txt = item as TextItem;
                if (txt != null)
                {
                    return new MappedTextItem(itemIndex, transformedBounds, txt.Text);
                }

                IImageItem img = item as IImageItem;
                if (img != null)
                {
                    return new MappedImageItem(itemIndex, transformedBounds, img);
                }
                return null;
            }

            /// <summary>
            /// Resolves the target index back to a source page and item, then transforms and wraps
            /// that item; the result is null for items that are neither text nor images.
            /// </summary>
            public IPageItem GetItem(int itemIndex)
            {
                var source = (IPageDocument) _document.SourceDocument;
                var mapped = _document.FromTarget(_pageIndex, itemIndex);
                var sourcePage = mapped.Item1;
                IPageItem item = source.GetPage(sourcePage).GetItem(mapped.Item2);
                IPointTransform transform = _document._layout.GetTransform(sourcePage);
                var transformedBounds = TransformBounds(item.Bounds, transform);
                return WrapPageItem(item, itemIndex, transformedBounds);
            }

            private class MappedTextItem : TextItem
            {
                /// <summary>
                /// Text captured when the item is wrapped, so later reads do not consult the source
                /// item.
                /// </summary>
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
            /// Carries the mapped index and bounds while the image itself is still produced by the
            /// source item.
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

        /// <summary>
        /// Draws one target page by rendering each placed source page under its layout transform,
        /// for both GDI+ Graphics and GcGraphics targets.
        /// </summary>
        internal class PageViewImpl : GraphicsPageView, IOrientedPageView, IGraphicsRenderer,IGcGraphicsRenderer
        {
            private readonly IPageLayoutMapper _ls;
            private readonly bool _printBorders;
            private readonly int _pageIndex;
            private readonly Func<int, PageView> _renderPage;
            private readonly Func<int, PageView> _renderAnnotationPage;
            private readonly WatermarkOptions _watermarkOptions;

            public PageViewImpl(IPageLayoutMapper ls, int pageIndex, Func<int, PageView> renderPage, Func<int, PageView> renderAnnotationPage, bool printBorders, WatermarkOptions watermarkOptions)
                : base(DeviceKind.Paper)
            {
                _ls = ls;
                _printBorders = printBorders;
                _pageIndex = pageIndex;
                _watermarkOptions = watermarkOptions;
                _renderPage = renderPage;
                _renderAnnotationPage = renderAnnotationPage;
            }

            public Orientation GetPageOrientation(int pageIndex)
            {
                return _ls.GetPageOrientation(pageIndex);
            }

            public override Size Size
            {
                get { return _ls.GetPageSize(_pageIndex); }
            }

            public void Render(Graphics graphics)
            {
                // Layout sizes and offsets are multiplied by this DPI; printer graphics use a
                // fixed 100, matching the hundredths of an inch GDI+ uses for printer pages.
                var screenDpi = graphics.IsPrinter() ? new Size(100, 100) : new Size(graphics.DpiX, graphics.DpiY);
                var oldTransform = graphics.Transform;

                 // A watermark with an empty title is never drawn; when DrawOver is false it is
                 // painted first so the pages cover it.
                 if (_watermarkOptions != null&& !string.IsNullOrEmpty(_watermarkOptions.Title)&&!_watermarkOptions.DrawOver)
                     DrawWatermark(_watermarkOptions, graphics, _ls.GetPageSize(_pageIndex).Scale(screenDpi.Width, screenDpi.Height));
                
                foreach (var layoutItem in _ls.GetPageLayout(_pageIndex))
                {
                    var baseView = _renderPage(layoutItem.PageIndex) as IGraphicsRenderer;
                    if (baseView != null)
                    {
                        // The matrix maps source page coordinates into this page at the current
                        // DPI.
                        using (var matrix = MatrixFrom(_ls.GetTransform(layoutItem.PageIndex),
                                                                 screenDpi))
                        {
                            // Appending the existing transform applies the slot transform first,
                            // keeping any scaling or offset the caller set on the graphics.
                            matrix.Multiply(oldTransform, MatrixOrder.Append);
                            graphics.Transform = matrix;

                            baseView.Render(graphics);
                            // Annotations are drawn under the same transform right after the page,
                            // so they line up with its content.
                            var annotationView = _renderAnnotationPage(layoutItem.PageIndex) as IGraphicsRenderer;
                            if (annotationView != null)
                            {
                                annotationView.Render(graphics);
                            }

                            if (_printBorders)
                            {
                                // The border uses the slot's page size in source coordinates, so
                                // the current transform places it around the drawn page.
                                var rect = Rectangle.Ceiling(new Rect(Point.Empty, layoutItem.PageSize)
                                    .Scale(screenDpi.Width, screenDpi.Height)
                                    .ToSystem());
                                graphics.DrawRectangle(Pens.Black, rect);
                            }

                            // Restored after each slot so the next slot composes from the caller's
                            // transform rather than from this one.
                            graphics.Transform = oldTransform;
                        }
                    }
                }

              // With DrawOver set, the watermark is painted last, on top of all pages.
              if (_watermarkOptions != null && !string.IsNullOrEmpty(_watermarkOptions.Title) &&_watermarkOptions.DrawOver)
                DrawWatermark(_watermarkOptions, graphics, _ls.GetPageSize(_pageIndex).Scale(screenDpi.Width, screenDpi.Height));
                
            }

            public void Render(GcGraphics graphics, IImageConverterService imageConverter)
            {
                         
                // GcGraphics exposes one resolution, used for both axes.
                var screenDpi = new Size(graphics.Resolution, graphics.Resolution);
                var oldTransform = graphics.Transform;
                if (_watermarkOptions != null)
                {
                    if (!string.IsNullOrEmpty(_watermarkOptions.Title) && !_watermarkOptions.DrawOver)
                        DrawWatermark(_watermarkOptions, graphics, _ls.GetPageSize(_pageIndex).Scale(screenDpi.Width, screenDpi.Height));
                }
                  foreach (var layoutItem in _ls.GetPageLayout(_pageIndex))
                {
                    var baseView = _renderPage(layoutItem.PageIndex) as IGcGraphicsRenderer;
                    if (baseView != null)
                    {
                        var matrix = Matrix3x2From(_ls.GetTransform(layoutItem.PageIndex), screenDpi);
                        // Multiplying the slot matrix before the existing transform applies the
                        // slot mapping first, as Append does in the GDI+ path.
                        matrix = Matrix3x2.Multiply(matrix, oldTransform);

                        graphics.Transform = matrix;
                        // This path draws no annotation pages, only the source pages, borders and
                        // watermark.
                        baseView.Render(graphics,imageConverter);                      
                        if (_printBorders)
                        {
                            var rect = Rectangle.Ceiling(new Rect(Point.Empty, layoutItem.PageSize)
                                .Scale(screenDpi.Width, screenDpi.Height)
                                .ToSystem());
                            graphics.DrawRectangle(rect,System.Drawing.Color.Black,1);
                        }

                        graphics.Transform = oldTransform;
                        
                    }
                }

                if (_watermarkOptions != null && !string.IsNullOrEmpty(_watermarkOptions.Title) && _watermarkOptions.DrawOver)
                    DrawWatermark(_watermarkOptions, graphics, _ls.GetPageSize(_pageIndex).Scale(screenDpi.Width, screenDpi.Height));
                   
        
           }

            /// <summary>
            /// Draws the title centered on the page, rotated about the page center and clipped to
            /// the page rectangle.
            /// </summary>
            private static void DrawWatermark(WatermarkOptions watermarkOptions, Graphics graphics, Size pageSize)
            {
                 var format = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center,
                };

                 var oldTransform = graphics.Transform;
                 var transform = oldTransform.Clone();
                 var center = (pageSize * 0.5).ToSystem().ToPointF();
                 // Rotates by 360 minus the angle, e.g. an angle of 45 gives 315 degrees, which
                 // turns the text 45 degrees counter-clockwise in y-down coordinates; prepending
                 // makes the rotation act in page coordinates.
                 transform.RotateAt(360 - watermarkOptions.Angle, center, MatrixOrder.Prepend);
                 // The saved state is restored after drawing, which also removes the clip set
                 // here.
                 var savedState = graphics.Save();
                 graphics.SetClip(new RectangleF(System.Drawing.Point.Empty, pageSize.ToSystem()));
                 graphics.Transform = transform;
               
                using (var brush = new SolidBrush(watermarkOptions.Color))
                {
                    graphics.DrawString(watermarkOptions.Title,
                        watermarkOptions.Font.ToGdi(),
                        brush,
                        new RectangleF(PointF.Empty, pageSize.ToSystem()),
                        format);
                }

                 graphics.Restore(savedState);

                 // The transform is set back explicitly as well, so the caller's transform is in
                 // place afterwards.
                 graphics.Transform = oldTransform;

            }


        /// <summary>
        /// GcGraphics counterpart of the GDI+ watermark: same clip, same rotation about the page
        /// center and centered text.
        /// </summary>
        private static void DrawWatermark(WatermarkOptions watermarkOptions, GcGraphics graphics, Size pageSize)
        {
           

            var gcClip = graphics.CreateClipRegion(new RectangleF(System.Drawing.Point.Empty, pageSize.ToSystem()));
            graphics.PushClip(gcClip);

            var oldTransform = graphics.Transform;
            var center = (pageSize * 0.5).ToSystem().ToPointF();

            // Same angle rule as the GDI+ version, converted to radians, e.g. an angle of 90 gives
            // 270 degrees, or 1.5π.
            Matrix3x2 rotationMatrix = Matrix3x2.CreateRotation((float)Math.PI * (360 - watermarkOptions.Angle) / 180, new System.Numerics.Vector2(center.X, center.Y));

            graphics.Transform = Matrix3x2.Multiply(rotationMatrix, oldTransform);

            // Looks up installed fonts matching the configured name and style; the result also
            // becomes the layout's font collection.
            var gcFonts = GlobalFonts.Fonts.GetFonts(new Font(
                watermarkOptions.Font.Name,
                watermarkOptions.Font.Size,
                watermarkOptions.Font.Italic ? Drawing.FontStyle.Italic : Drawing.FontStyle.Normal,
                watermarkOptions.Font.Bold ? Drawing.FontWeight.Bold : Drawing.FontWeight.Normal,
                watermarkOptions.Font.Underline ? Drawing.FontDecoration.Underline : Drawing.FontDecoration.None));

            var watermarkTextFormat = new TextFormat()
            {
                ForeColor = watermarkOptions.Color,
                FontSize = watermarkOptions.Font.Size,
                FontBold = watermarkOptions.Font.Bold,
                Underline = watermarkOptions.Font.Underline,
                FontItalic = watermarkOptions.Font.Italic
            };


            if (gcFonts.Count > 0)
            {

                //use TextFormat.Font instead of TextFormat.FontName to  avoid font matching failures
                watermarkTextFormat.Font = gcFonts[0];
            }
            else
            {
                watermarkTextFormat.FontName = watermarkOptions.Font.Name;
            }

            //Draw watermark using gc layout
            var layout = graphics.CreateTextLayout();

            layout.FontCollection = gcFonts;

            layout.ParagraphAlignment = ParagraphAlignment.Center;

            layout.TextAlignment = TextAlignment.Center;

            // Limiting the layout to the page size lets the center alignments place the text in
            // the middle of the page.
            layout.MaxWidth = pageSize.ToSystem().Width;

            layout.MaxHeight = pageSize.ToSystem().Height;

            // When a font was found, fallback is limited to the preferred fonts; otherwise the
            // default fallback is used.
            layout.FontFallbackScope = gcFonts.Count > 0 ? FontFallbackScope.PreferredOnly : FontFallbackScope.Default;

            layout.Append(watermarkOptions.Title, watermarkTextFormat);

            layout.PerformLayout(false);

            graphics.DrawTextLayout(layout, System.Drawing.PointF.Empty);

            graphics.Transform = oldTransform;
            graphics.PopClip(gcClip);

        }
        /// <summary>
        /// Recovers an affine matrix by probing the transform at (0,0), (1,0) and (0,1): the
        /// differences from the origin give the linear part and the origin gives the offset, scaled
        /// by DPI. For a scale of 0.5 with offset (4,0) at 96 DPI this gives 0.5, 0, 0, 0.5 and an
        /// x offset of 384. Only the offset is scaled, since the linear part has no unit.
        /// </summary>
        private static Matrix MatrixFrom(IPointTransform transform, Size scaleOffset)
        {
            var o = transform.Translate(new Point(0, 0));
            var xDir = transform.Translate(new Point(1, 0));
            var yDir = transform.Translate(new Point(0, 1));
            var x = o.X;
            var y = o.Y;
            return new Matrix(
                (float)(xDir.X - x),
                (float)(xDir.Y - y),
                (float)(yDir.X - x),
                (float)(yDir.Y - y),
                (float)(x * scaleOffset.Width),
                (float)(y * scaleOffset.Height));
        }

        /// <summary>
        /// Same probing as MatrixFrom, producing the System.Numerics matrix that GcGraphics uses.
        /// </summary>
        private static Matrix3x2 Matrix3x2From(IPointTransform transform, Size scaleOffset)
        {
            var o = transform.Translate(new Point(0, 0));
            var xDir = transform.Translate(new Point(1, 0));
            var yDir = transform.Translate(new Point(0, 1));
            var x = o.X;
            var y = o.Y;
            return new Matrix3x2(
                (float)(xDir.X - x),
                (float)(xDir.Y - y),
                (float)(yDir.X - x),
                (float)(yDir.Y - y),
                (float)(x * scaleOffset.Width),
                (float)(y * scaleOffset.Height));
        }

            /// <summary>
            /// Orientation of this page as reported by the layout.
            /// </summary>
            public Orientation? Orientation { get { return _ls.GetPageOrientation(_pageIndex); } }
        }
    }
}

/*
 * Exposes a loaded section document to the viewer: its page count, paper size, page adapters,
 * annotations and clickable links. Hit testing walks a page's canvas items once, tracking the clip
 * rectangle, to collect link bounds, and caches them per page. ProcessOnClick turns a link found
 * by HitTest into either a bookmark jump inside the document or a hyperlink action. The renderer
 * factory named in the attribute draws pages from the Document and FontsFactory members. Dispose
 * releases the annotation book created in the constructor.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.Viewer.Common.Model.Interactivity;
    using GrapeCity.ActiveReports.Viewer.Common.Rdf;
    using GrapeCity.Viewer.Common;
    using GrapeCity.Viewer.Common.Model;
    using GrapeCity.Viewer.Common.Model.Annotations;
    using static GrapeCity.Viewer.Common.Model.DocumentModel;

    [DocumentRenderer(typeof(RdfDocumentRenderer.Factory))]
    internal class SectionDocumentModel
        : BaseDocumentModelImpl, IInteractiveDocument, System.IDisposable
    {
        readonly GrapeCity.ActiveReports.Document.SectionDocument _document;
        readonly GrapeCity.Viewer.Common.Model.Annotations.AnnotationBook _annotations;

        /// <summary>
        /// Hit records per zero-based page index. The dictionary is created on the first hit test,
        /// and its entries are never removed.
        /// </summary>
        IDictionary<int, IEnumerable<HitRecord>> _hitRecordsCache;

        GrapeCity.ActiveReports.Printing.PaperSize _cachedPaperSize;

        public SectionDocumentModel(GrapeCity.ActiveReports.Document.SectionDocument document)
        {
            if (document == null)
            {
                throw new System.ArgumentNullException(nameof(document));
            }

            _document = document;
            _annotations = CreateAnnotationBook();
            // Both counts are fixed at construction from the document's page count at that moment.
            this.PageCount = document.Pages.Count;
            this.TotalPageCount = document.Pages.Count;
        }

        internal GrapeCity.ActiveReports.Document.SectionDocument Document => _document;

        GrapeCity.ActiveReports.Core.Document.Drawing.Gc.IDocumentFontsFactory _fontsFactory;
        /// <summary>
        /// Built on first access and reused afterwards. It uses the document's own font resolver
        /// when one is set, and otherwise a factory over the global font collection.
        /// </summary>
        internal GrapeCity.ActiveReports.Core.Document.Drawing.Gc.IDocumentFontsFactory FontsFactory => _fontsFactory ?? (_fontsFactory = (_document.FontResolver != null) ? new GrapeCity.ActiveReports.FontResolver.CustomDocumentFontsFactory(_document.FontResolver) : new GrapeCity.ActiveReports.FontResolver.CustomDocumentFontsFactory(() => GrapeCity.ActiveReports.GlobalFonts.Fonts));

        public override Size PaperSize
        {
            get
            {
                // The printer's paper size is read once and cached. Width and height are divided
                // by 100, so a stored width of 850 becomes 8.5.
                var paperSize = _cachedPaperSize = _cachedPaperSize ?? Document.Printer.PaperSize;
                return new Size(paperSize.Width / 100d, paperSize.Height / 100d);
            }
        }

        public override AnnotationBook Annotations
        {
            get { return _annotations; }
        }

        public override IDocumentRenderer CreateAnnotationsRenderer()
        {
            return GrapeCity.ActiveReports.Viewer.Common.Rdf.RdfDocumentRenderer.CreateAnnoRenderer(this);
        }

        public HitTestInfoBase HitTest(int pageIndex, float x, float y)
        {
            if (pageIndex < 0 || pageIndex >= _document.Pages.Count)
            {
                throw new System.ArgumentException();
            }

            // On a miss FirstOrDefault returns a default HitRecord whose Item is null, which is
            // how an empty result is detected. Where records overlap, the first one in canvas
            // order wins.
            var item = GetCachedHitRecords(pageIndex)
                .FirstOrDefault(r => r.Bounds.Contains(x, y)).Item;
            if (item == null)
            {
                return HitTestInfoBase.Empty;
            }
            return new LinkHitTestInfo(item);
        }

        private IEnumerable<HitRecord> GetCachedHitRecords(int pageIndex)
        {
            if (_hitRecordsCache == null)
            {
                _hitRecordsCache = new Dictionary<int, IEnumerable<HitRecord>>();
            }

            IEnumerable<HitRecord> res;
            if (!_hitRecordsCache.TryGetValue(pageIndex, out res))
            {
                // ToArray runs the lazy walk once, so later hit tests on the same page reuse the
                // stored records.
                res = GetHitRecords(_document.Pages[pageIndex]).ToArray();
                _hitRecordsCache.Add(pageIndex, res);
            }
            return res;
        }

        private struct HitRecord
        {
            public readonly GrapeCity.ActiveReports.Document.Section.ILinkItem Item;
            public readonly System.Drawing.RectangleF Bounds;
            public HitRecord(GrapeCity.ActiveReports.Document.Section.ILinkItem item, System.Drawing.RectangleF bounds)
            {
                Item = item;
                Bounds = bounds;
            }
        }

        /// <summary>
        /// Lazily walks the canvas items in drawing order and keeps rect as the current clip.
        /// PushClipRect saves it, PopClipRect restores the last saved clip and is ignored on an
        /// empty stack, and IntersectClip narrows it. Each link yields its bounds cut to the
        /// current clip, and is skipped when nothing of it remains visible.
        /// </summary>
        private static IEnumerable<HitRecord> GetHitRecords(GrapeCity.ActiveReports.Core.Document.Page page)
        {
            var items = page.CanvasItems;
            if (items == null || items.Count == 0)
            {
                yield break;
            }
            // The clip starts as the whole page.
            var rect = new System.Drawing.RectangleF(0, 0, page.Size.Width, page.Size.Height);
            var stackClip = new System.Collections.Generic.Stack<System.Drawing.RectangleF>();
            foreach (var item in items.OfType<GrapeCity.ActiveReports.Document.Section.CanvasItem>()
                                                            .Where(item => item != null))
            {
                switch (item.Type)
                {
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.PushClipRect:
                        // Push stores a copy of the current clip without changing it; only
                        // IntersectClip narrows it.
                        stackClip.Push(rect);
                        break;
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.PopClipRect:
                        if (stackClip.Count > 0)
                        {
                            rect = stackClip.Pop();
                        }
                        break;
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.IntersectClip:
                        var intersect = item as GrapeCity.ActiveReports.Document.Section.IntersectClip;
                        if (intersect != null)
                        {
                            // RectangleF.Intersect changes rect in place, so an empty intersection
                            // hides every later link until a pop restores a saved clip.
                            rect.Intersect(intersect.Rectangle);
                        }
                        break;
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.DrawTextLink:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.EnhMetaLink:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.JPEGLink:
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.PINGLink:
                        var linkItem = item as GrapeCity.ActiveReports.Document.Section.ILinkItem;
                        if (linkItem != null)
                        {
                            var intersectRect = System.Drawing.RectangleF.Intersect(linkItem.Bounds, rect);
                            if (!intersectRect.IsEmpty)
                            {
                                yield return new HitRecord(linkItem, intersectRect);
                            }
                        }
                        break;
                    case GrapeCity.ActiveReports.Document.Section.CanvasType.Table:
                        var tableCanvasItem = item as GrapeCity.ActiveReports.Document.Section.Table;
                        if (tableCanvasItem == null)
                        {
                            break;
                        }

                        // A table is handled by recursing into each cell's page. Those records are
                        // clipped to the cell page's own bounds and then shifted by the table's
                        // left and top. For example, a link at (5, 5) in a cell of a table at
                        // (100, 200) becomes (105, 205).
                        foreach (GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.Row tableRow in tableCanvasItem.Rows)
                        {
                            foreach (GrapeCity.ActiveReports.Document.Section.PageCell tableCell in tableRow.Cells)
                            {
                                foreach (var hitRecordFromTable in GetHitRecords(tableCell.Page))
                                {
                                    var rect2 = new System.Drawing.RectangleF(
                                        hitRecordFromTable.Bounds.Left + tableCanvasItem.Bounds.Left,
                                        hitRecordFromTable.Bounds.Top + tableCanvasItem.Bounds.Top,
                                        hitRecordFromTable.Bounds.Width,
                                        hitRecordFromTable.Bounds.Height);
                                    yield return new HitRecord(hitRecordFromTable.Item, rect2);
                                }
                            }
                        }
                        break;
                }
            }
        }

        public ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler)
        {
            if (errorHandler == null)
            {
                throw new System.ArgumentNullException(nameof(errorHandler));
            }
            // Anything other than a link hit, including null, falls through to the empty result.
            var htInfo = hitTest as LinkHitTestInfo;
            if (htInfo != null)
            {
                if (htInfo.AcceptsEvents)
                {
                    var linkItem = htInfo.CanvasItem;
                    if (linkItem.Link.StartsWith("TOC://", System.StringComparison.InvariantCultureIgnoreCase) ||
                        linkItem.Link.StartsWith("TOC:\\\\", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        var strBookmark = linkItem.Link.Remove(0, 6);
                        var bookmark = _document.Bookmarks.Cast<GrapeCity.ActiveReports.Document.Section.Bookmark>()
                            .FirstOrDefault(bm => bm != null && bm.Label == strBookmark);
                        if (bookmark == null)
                        {
                            errorHandler.HandleError(new ErrorInfo(ErrorInfo.Level.Warning, $"The bookmark: '{strBookmark}' was not found!"));
                            return ChangeResult.Empty;
                        }

                        // Bookmark page numbers are one-based and must name an existing page;
                        // otherwise a warning is reported instead of an action.
                        if (bookmark.PageNumber < 1 || bookmark.PageNumber > _document.Pages.Count)
                        {
                            errorHandler.HandleError(new ErrorInfo(ErrorInfo.Level.Warning, $"The bookmark: '{strBookmark}' has incorrect page number!"));
                            return ChangeResult.Empty;
                        }

                        var page = _document.Pages[bookmark.PageNumber - 1];
                        // The target area runs from the bookmark's vertical offset to the bottom
                        // of the page, across the full page width.
                        var pageOffsetRect = new Rect(0, bookmark.Offset,
                                                      page.Width,
                                                      page.Height - bookmark.Offset);
                        IAction action = new BookmarkAction(bookmark.PageNumber - 1, pageOffsetRect);
                        return new ChangeResult(ChangeType.Action, action);
                    }
                    else
                    {
                        // Any other link text is passed on unchanged as a hyperlink.
                        return new ChangeResult(ChangeType.Action, new HyperlinkAction(linkItem.Link));
                    }
                }
            }

            return ChangeResult.Empty;
        }

        public string GetTooltipText(HitTestInfoBase hitTest)
        {
            return string.Empty;
        }

        public void Dispose()
        {
            _annotations?.Dispose();
        }

        private AnnotationBook CreateAnnotationBook()
        {
            return new RdfAnnotationBook(this);
        }

        public override IPage GetPage(int pageIndex)
        {
            // An index at or past the page count is rejected with a message that gives the count.
            if (pageIndex >= _document.Pages.Count)
            {
                throw new System.ArgumentException(
                    $"pageIndex has value {pageIndex}, but document contains only {_document.Pages.Count} pages",
                    nameof(pageIndex));
            }
            return DocumentPageAdapter.Create(_document.Pages[pageIndex]);
        }

        /// <summary>
        /// Virtual; the annotation renderer uses it to get the raw section page for an index.
        /// </summary>
        public virtual GrapeCity.ActiveReports.Document.Section.Page GetSectionPage(int index)
        {
            return _document.Pages[index];
        }

        /// <summary>
        /// Hit result that carries the clicked link. It always accepts events, which ProcessOnClick
        /// requires before acting on a link.
        /// </summary>
        internal class LinkHitTestInfo : HitTestInfoBase
        {
            public LinkHitTestInfo(GrapeCity.ActiveReports.Document.Section.ILinkItem canvasItem)
            {
                this.CanvasItem = canvasItem;
                this.AcceptsEvents = true;
            }

            public GrapeCity.ActiveReports.Document.Section.ILinkItem CanvasItem { get; private set; }
        }
    }
}

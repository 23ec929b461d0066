/*
 * Generates bookmark ids for report items, fixed-page groups and report sections, and registers
 * them against layout areas in each page's metadata so the document map can point at them.
 * ProcessPage runs once per page and does nothing when the document map source is None. It first
 * registers the section's bookmark on the first page of that section, then walks every nested body
 * area. For each area it tries the area's report item, and otherwise the fixed-page group the area
 * came from. One BookmarkStore lives as long as the registrar, so the same object keeps the same
 * id across pages, and the static RegisterBookmark can create an id ahead of time through a
 * service provider.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BookmarkRegistrar : IPageProcessor {
        /// <summary>
        /// Shared by every method here; holds each bookmark id created by this registrar, keyed by
        /// the item it was made for.
        /// </summary>
        private BookmarkStore bookmarkManager;

        public BookmarkRegistrar() {
            bookmarkManager = new BookmarkStore();
        }

        /// <summary>
        /// The three public overloads only narrow the kinds of object accepted; all of them go to
        /// the private object overload.
        /// </summary>
        public string CreateBookmark(IReportItem item) {
            return CreateBookmark((object)item);
        }

        public string CreateBookmark(IFixedPageContent group) {
            return CreateBookmark((object)group);
        }

        public string CreateBookmark(ReportSectionBase section) {
            return CreateBookmark((object)section);
        }

        /// <summary>
        /// Returns the item's existing id if it has one, otherwise a new one; a null item throws
        /// before the store is touched.
        /// </summary>
        private string CreateBookmark(object item) {
            if (item == null) {
                throw new ArgumentNullException(nameof(item));
            }

            return bookmarkManager.GetOrCreateBookmark(item);
        }

        /// <summary>
        /// The section bookmark is attached to the area passed in, which ProcessPage gives as the
        /// page's whole body area.
        /// </summary>
        private void RegisterToCBookmarkForSection(IReport report, IMetadataDictionary mdDict, ReportSectionBase section, ILayoutArea sectionArea)
        {
            var docMap = report.GetDocumentMap();
            string label = this.GetBookmarkName(section, docMap.Source);

            if (!string.IsNullOrEmpty(label))
            {
                BookmarkService.RegisterBookmark(mdDict, label, sectionArea);
            }
        }

        public void ProcessPage(IReport report, IMetadataDictionary mdDict, ILayoutPage page, ReportSectionBase section)
        {
            var docMap = report.GetDocumentMap();

            if (docMap.Source == DocumentMapSource.None)
            {
                return;
            }

            // Only a LayoutPage that reports itself first in its section registers the section, so
            // a section that spans several pages gets one registration.
            if (page is LayoutPage pl && pl.IsFirstInSection && section != null)
            {
                RegisterToCBookmarkForSection(report, mdDict, section, page.BodyArea);
            }

            // Null Children collections count as empty, so leaf areas end the descent instead of
            // failing.
            var areas = page.BodyArea.Children.Flatten(a => a.Children ?? Enumerable.Empty<ILayoutArea>());

            bool? hasToc = null;
            // Evaluated lazily and cached in hasToc, so the page is scanned for a TOC list at most
            // once, and only when some area reaches the fixed-page fallback.
            Func<bool> hasToCSection = () => hasToc ?? (hasToc = areas.Any(x => x.ReportItem is ITocList)).Value;

            foreach (var area in areas)
            {
                RegisterToCBookmark(mdDict, area, hasToCSection, docMap.Source);
            }
        }

        private void RegisterToCBookmark(IMetadataDictionary mdDict, ILayoutArea area, Func<bool> hasToC, DocumentMapSource docMapSource)
        {
            if (area == null)
            {
                return;
            }

            var reportItem = area.ReportItem;

            if (reportItem == null)
            {
                return;
            }

            // A text box proxy is swapped for its prototype, so the bookmark is keyed on the
            // prototype and every proxy of it shares one id.
            if (reportItem is TextboxProxy tbp)
            {
                reportItem = tbp.Prototype;
            }

            string label = GetBookmarkName(reportItem, docMapSource);

            if (!string.IsNullOrEmpty(label))
            {
                BookmarkService.RegisterBookmark(mdDict, label, area);
                // Returning here means an item's own bookmark always wins over the group fallback
                // below.
                return;
            }

            // Fallback: the area's content range indexes into the owning fixed page's Contents by
            // GroupIndex, and that group's bookmark is used. It is skipped on any page that
            // contains a TOC list.
            if (area.ContentRange is IFixedPageLayoutRange fpr && fpr.Owner is IFixedPage fixedPage && !hasToC())
            {
                var content = fixedPage.Contents[fpr.GroupIndex];

                label = GetBookmarkName(content, docMapSource);

                if (!string.IsNullOrEmpty(label))
                {
                    BookmarkService.RegisterBookmark(mdDict, label, area);
                }
            }
        }

        /// <summary>
        /// Adds to the store as a side effect. An item with heading text but no bookmark gets a new
        /// one; an item with neither returns null and stays unregistered.
        /// </summary>
        internal string GetBookmarkName(object item, DocumentMapSource documentMapSource)
        {
            string bookmark = this.bookmarkManager.GetBookmark(item);

            //add bookmark only when explicit (already a bookmark) or when the item has document map text
            return !string.IsNullOrEmpty(bookmark) ? bookmark : (
                !string.IsNullOrEmpty(DocumentMapBuilder2.GetHeadingText(item, documentMapSource))
                    ? CreateBookmark(item)
                    : null);
        }

        /// <summary>
        /// Silently does nothing on a missing label, a missing or None document map, a missing
        /// registrar service, or an item with no render tree or content item. On success the id
        /// exists in advance, so later GetBookmarkName calls find it even without heading text.
        /// </summary>
        public static void RegisterBookmark(IDocumentMapItem bi, IServiceProvider sp, ITreeItem ril = null) {
            if (bi == null || string.IsNullOrEmpty(bi.Label)) {
                return;
            }

            if (!(sp.GetService(typeof(DocumentMap)) is DocumentMap dm) || dm.Source == DocumentMapSource.None) {
                return;
            }

            if (!(sp.GetService(typeof(BookmarkRegistrar)) is BookmarkRegistrar bmf)) {
                return;
            }

            if (ril == null) {
                ril = bi.ToRenderTreeItem();
            }
            if (ril == null) {
                return;
            }

            var ri = DocumentMapBuilder2.GetContentItem(ril);

            if (ri == null) {
                return;
            }

            bmf.CreateBookmark(ri);
        }
    }

    internal sealed class BookmarkStore
    {
        internal readonly IDictionary<object, string> bookmarksByItem = new Dictionary<object, string>();
        private int bookmarkCounter = 1234;

        public string GetOrCreateBookmark(object ri) {
            string bookmark = GetBookmark(ri);

            if (!string.IsNullOrEmpty(bookmark)) {
                return bookmark;
            }

            // The counter is incremented before use, so the first id issued is "__toc-1235" and
            // the next "__toc-1236".
            ++bookmarkCounter;

            bookmark = "__toc-" + bookmarkCounter;

            // Add cannot meet a duplicate key here: an item already in the store returned its id
            // above.
            bookmarksByItem.Add(ri, bookmark);

            return bookmark;
        }

        public string GetBookmark(object ri) {
            // TryGetValue leaves the result null for an unknown item, which callers treat as "no
            // bookmark".
            this.bookmarksByItem.TryGetValue(ri, out var bookmark);
            return bookmark;
        }
    }
}

/*
 * Adapts section documents and pages to the filtered document and page interfaces, and builds
 * page-range views over them. SectionDocumentAdapter yields one FilteredPageAdapter per page that
 * carries only the page identifier, and the adapter resolves the page from the collection on first
 * use. PageRangeDocument parses a page expression such as "1-3,5" once at construction and picks
 * the matching pages from the wrapped document in request order. It can also fill a map from page
 * number to position in the result, and an unusable expression yields all pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing;
using FontCollection = GrapeCity.ActiveReports.Core.Document.FontsCollection;

namespace GrapeCity.ActiveReports.Internal
{
#region Filtered Document
    internal class SectionDocumentAdapter : Document.Section.Document.Filters.IFilteredDocument
    {
        private readonly Document.SectionDocument _document;

        internal SectionDocumentAdapter(Document.SectionDocument document)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            _document = document;
        }

        /// <summary>
        /// Each enumeration creates fresh adapters, one per page index, with the count read once at
        /// the start.
        /// </summary>
        public IEnumerable<Document.Section.Document.Filters.IFilteredPage> Pages
        {
            get
            {
                var count = _document.Pages.Count;
                for (var i = 0; i < count; i++)
                    yield return new FilteredPageAdapter(_document.Pages, _document.Pages.GetIdentifierByIndexInternal(i));
            }
        }

        public int PagesCount
        {
            get { return _document.Pages.Count; }
        }
    }

    internal class PageRangeDocument : Document.Section.Document.Filters.IFilteredDocument
    {
        private readonly IEnumerable<Document.Section.Document.Filters.IFilteredPage> _pages;
        private readonly int _pagesCount;

        public PageRangeDocument(Document.Section.Document.Filters.IFilteredDocument document, string pageNumberExpression, IDictionary<int, int> pagesMap)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            // The page list and count are computed once here, not on each access.
            _pages = GetFilteredPages(pageNumberExpression, document, pagesMap, out _pagesCount);
        }

        public IEnumerable<Document.Section.Document.Filters.IFilteredPage> Pages
        {
            get { return _pages; }
        }

        public int PagesCount
        {
            get { return _pagesCount; }
        }

        /// <summary>
        /// Example: "3,1-2,3,9" on a five-page document returns pages 3, 1, 2, 3 and drops 9 as out
        /// of range; pagesMap gets 3→0, 1→1 and 2→2, because a repeated page keeps its first
        /// position.
        /// </summary>
        private static IEnumerable<Document.Section.Document.Filters.IFilteredPage> GetFilteredPages(string pageNumberExpression,
            Document.Section.Document.Filters.IFilteredDocument document,
            IDictionary<int, int> pagesMap, out int count)
        {
            int[] pageList;

            if (ParseCommaDelimitedPageList(pageNumberExpression, out pageList))
            {
                var arrayList = new List<Document.Section.Document.Filters.IFilteredPage>(pageList.Length);

                foreach (var pageNumber in pageList)
                {
                    if (pageNumber > 0 && pageNumber <= document.PagesCount)
                    {
                        var i = 0;
                        // Walks the wrapped pages from the start for every requested number until
                        // it reaches index pageNumber-1.
                        foreach (var p in document.Pages)
                        {
                            if (pageNumber-1 == i)
                            {
                                arrayList.Add(p);
                                if (pagesMap != null && !pagesMap.ContainsKey(pageNumber))
                                    pagesMap[pageNumber] = arrayList.Count - 1;
                                break;
                            }
                            ++i;
                        }
                    }
                }
                count = arrayList.Count;
                return arrayList.AsReadOnly();
            }
            // Fallback for a null, empty or invalid expression: all pages are returned, and the
            // map is filled so that page n maps to position n-1.
            count = document.PagesCount;
            if (pagesMap != null)
            {
                for (var p = 0; p < count; p++)
                    pagesMap[p + 1] = p;
            }
            return document.Pages;
        }

        /// <summary>
        /// Splits on commas; each piece is a single number or a low-high range, expanded
        /// inclusively in ascending order whatever the order written, so "5-3" gives 3, 4, 5.
        /// Returns false with a null list for null or empty input, any character other than digits,
        /// spaces, commas and dashes, a piece that does not parse as Int32, or a piece starting
        /// with a dash. Zero is accepted here and dropped later by the range check in
        /// GetFilteredPages.
        /// </summary>
        internal static bool ParseCommaDelimitedPageList(string pageExpression, out int[] pageList)
        {
            // expression is null or empty, no need to do anything.
            if (string.IsNullOrEmpty(pageExpression))
            {
                pageList = null;
                return false;
            }

            // Make a private copy
            var pageExp = pageExpression;

            // Check for invalid characters
            if (-1 != FindCharPosNotInSet(pageExp, " 0123456789,-"))
            {
                pageList = null;
                return false;
            }

            var arrayList = new ArrayList();
            string temp = null;
            int loc;

            do
            {
                loc = pageExp.IndexOf(',');

                if (temp != null)
                    temp = null;

                if (-1 != loc)
                {
                    // An empty piece from a leading or doubled comma is dropped; continue jumps to
                    // the loop test, which passes because loc is 0.
                    if (loc == 0)
                    {
                        pageExp = pageExp.Substring(loc + 1);
                        continue;
                    }
                    temp = pageExp.Substring(0, loc);
                    pageExp = pageExp.Substring(loc + 1);
                    // After a trailing comma the loop ends with this piece instead of parsing an
                    // empty remainder.
                    if (pageExp.Length == 0)
                    {
                        pageExp = null;
                        loc = -1;
                    }
                }
                else
                    temp = pageExp;

                // A piece such as " 4 " parses, because Convert.ToInt32 allows surrounding white
                // space, but a piece of only spaces fails with FormatException.
                var dash = temp.IndexOf('-');

                if (-1 == dash)
                {
                    int page;
                    try
                    {
                        page = Convert.ToInt32(temp, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        pageList = null;
                        return false;
                    }
                    catch (OverflowException)
                    {
                        pageList = null;
                        return false;
                    }
                    arrayList.Add(page);
                }
                else if (dash != 0)
                {
                    // Only the first dash splits the piece, so "1-2-3" leaves "2-3" as the upper
                    // bound and fails; "3-" fails on its empty upper bound.
                    var strLow = temp.Substring(0, dash);
                    var strHigh = temp.Substring(dash + 1);
                    int highPage, lowPage;
                    try
                    {
                        lowPage = Convert.ToInt32(strLow, CultureInfo.InvariantCulture);
                        highPage = Convert.ToInt32(strHigh, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        pageList = null;
                        return false;
                    }
                    catch (OverflowException)
                    {
                        pageList = null;
                        return false;
                    }

                    var low = Math.Min(lowPage, highPage);
                    var high = Math.Max(lowPage, highPage);
                    for (var page = low; page <= high; ++page)
                        arrayList.Add(page);
                }
                else
                {
                    // failed due to bad dash
                    pageList = null;
                    return false;
                }
            }
            while (-1 != loc);

            // Copies the collected boxed integers into an int array.
            pageList = arrayList.ToArray(Type.GetType("System.Int32")) as int[];

            return true;
        }

        /// <summary>
        /// Returns the index of the first character not found in charSet, or -1 when every
        /// character is in the set, which includes an empty string.
        /// </summary>
        static int FindCharPosNotInSet(string searchStr, string charSet)
        {
            for (var i = 0; i < searchStr.Length; ++i)
            {
                if (-1 == charSet.IndexOf(searchStr[i]))
                    return i;
            }
            return -1;
        }
    }

    /// <summary>
    /// Represents a section page with its own canvas items and used fonts.
    /// </summary>
    internal class FilteredPageAdapter : Document.Section.Document.Filters.IFilteredPage
    {
        private GrapeCity.ActiveReports.Core.Document.Page _page;
        private readonly Document.Section.PagesCollection _pages;
        private readonly Guid _pageIdentifier;

        /// <summary>
        /// Lazy form: only the identifier is stored, and the page is looked up in the collection on
        /// first access.
        /// </summary>
        public FilteredPageAdapter(Document.Section.PagesCollection pages, Guid pageIdentifier)
        {
            _pages = pages;
            _pageIdentifier = pageIdentifier;
        }

        /// <summary>
        /// Direct form: the page is known already, so the identifier is only reported through
        /// PageIdentifier.
        /// </summary>
        public FilteredPageAdapter(GrapeCity.ActiveReports.Core.Document.Page page, Guid pageIdentifier)
        {
            _page = page;
            _pageIdentifier = pageIdentifier;
        }

        /// <summary>
        /// Resolves and caches the page once; each member below delegates to it.
        /// </summary>
        private GrapeCity.ActiveReports.Core.Document.Page SectionPage
        {
            get { return _page ?? (_page = _pages.GetPageByIdentifier(_pageIdentifier)); }
        }

        public Guid PageIdentifier
        {
            get { return _pageIdentifier; }
        }

        public IList<Document.Section.CanvasItem> CanvasItems
        {
            get { return SectionPage.CanvasItems; }
        }

        public FontCollection Fonts
        {
            get { return SectionPage.Fonts; }
        }

        public System.Drawing.RectangleF EvaluationBounds
        {
            get { return SectionPage.EvaluationBounds; }
        }

        public string[] EvaluationMessage
        {
            get { return SectionPage.EvaluationMessage; }
        }

        public bool IsEval
        {
            get { return SectionPage.IsEval; }
        }

        public IList Bookmarks
        {
            get { return SectionPage.Bookmarks; }
        }

        public Document.Section.Margins Margins
        {
            get { return SectionPage.Margins; }
        }
        public float Width
        {
            get { return SectionPage.Width; }
        }
        public float Height
        {
            get { return SectionPage.Height; }
        }
        public Document.Section.Units Units
        {
            get { return SectionPage.Units; }
        }
        public Document.Section.PageOrientation Orientation
        {
            get { return SectionPage.Orientation; }
        }
        public System.Drawing.SizeF Size
        {
            get { return SectionPage.Size; }
        }

        /// <summary>
        /// Casts the renderer to the interface type that the page's Render takes.
        /// </summary>
        public void Render(Document.Section.CanvasItemRenderer canvasItemRenderer)
            => SectionPage.Render((Document.Section.ICanvasItemRenderer)canvasItemRenderer);

        public object SyncObj => SectionPage;
    }
#endregion Filtered Document
}

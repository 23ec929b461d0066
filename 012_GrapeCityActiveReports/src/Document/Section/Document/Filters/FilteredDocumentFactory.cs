/*
 * Presents documents and pages through IFilteredDocument and IFilteredPage, and can narrow a
 * document to the pages named in a list such as "1,3-5". DocumentWrapper and PageWrapper adapt a
 * SectionDocument and its pages, and each PageWrapper looks its page up by identifier only when it
 * is first used. RangeFilteredDocument parses the list once at construction and picks the matching
 * pages from any IFilteredDocument. It can also fill a map from each selected page number to its
 * position in the filtered list. A list that cannot be parsed leaves every page selected.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters
{
    /// <summary>
    /// Provides factory methods for creating and filtering document representations.
    /// </summary>
    public static class FilteredDocumentFactory
    {
        /// <summary>
        /// Same as the overload below, without a page map.
        /// </summary>
        public static IFilteredDocument FilterByPageRange(this IFilteredDocument document, string range)
        {
            return document.FilterByPageRange(range, null);
        }

        /// <summary>
        /// The range is applied in the constructor, so pagesMap is already filled when this
        /// returns.
        /// </summary>
        public static IFilteredDocument FilterByPageRange(this IFilteredDocument document, string range, IDictionary<int, int> pagesMap)
        {
            return new RangeFilteredDocument(document, range, pagesMap);
        }

        public static IFilteredDocument ConvertToFilteredDocument(this global::GrapeCity.ActiveReports.Document.SectionDocument document)
        {
            return new DocumentWrapper(document);
        }

        /// <summary>
        /// Guid.Empty is enough here because the page is held directly and never looked up.
        /// </summary>
        public static IFilteredPage ConvertToFilteredPage(this Core.Document.Page page)
        {
            return new PageWrapper(page, Guid.Empty);
        }
    }
}

namespace GrapeCity.ActiveReports.Internal
{
    using Core.Document;
    using System.Collections;
    using System.Drawing;
    using System.Linq;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Document.Drawing;
    using GrapeCity.ActiveReports.Document.Section;
    using GrapeCity.ActiveReports.Document.Section.Document.Filters;

    /// <summary>
    /// Provides conversions from the <see cref="SectionDocument"/> represenetation to the <see cref="IFilteredDocument"/>.
    /// </summary>
    internal class DocumentWrapper : IFilteredDocument
    {
        private readonly SectionDocument _document;

        /// <summary>
        /// Creates an instance of the <see cref="DocumentWrapper"/> over <paramref name="document"/>. 
        /// <paramref name="document"/> can't be null.
        /// </summary>
        internal DocumentWrapper(SectionDocument document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            this._document = document;
        }

        /// <summary>
        /// Returns a collection of document pages.
        /// </summary>
        public IEnumerable<IFilteredPage> Pages
        {
            get
            {
                // Count is read once at the start of each enumeration. Each enumeration creates
                // fresh wrappers, and those resolve their pages only when a member is used.
                for (int i = 0, count = this._document.Pages.Count; i < count; i++)
                {
                    var pageId = _document.Pages.GetIdentifierByIndexInternal(i);
                    yield return new PageWrapper(_document.Pages, pageId);
                }
            }
        }

        /// <summary>
        /// Returns total count of document pages.
        /// </summary>
        public int PagesCount => _document.Pages.Count;
    }

    /// <summary>
    /// Provides conversions from the <see cref="Core.Document.Page"/> represenetation to the <see cref="IFilteredPage"/>.
    /// </summary>
    internal class PageWrapper : IFilteredPage
    {
        private Core.Document.Page _page;
        private readonly PagesCollection _pages;
        private readonly Guid _pageIdentifier;

        public PageWrapper(PagesCollection pages, Guid pageIdentifier)
        {
            _pages = pages;
            _pageIdentifier = pageIdentifier;
        }

        public PageWrapper(Core.Document.Page page, Guid pageIdentifier)
        {
            _page = page;
            _pageIdentifier = pageIdentifier;
        }

        /// <summary>
        /// Looked up by identifier on first use and cached; the constructor that takes a page sets
        /// it directly.
        /// </summary>
        private Core.Document.Page SectionPage => _page ?? (_page = _pages.GetPageByIdentifier(_pageIdentifier));

        /// <summary>
        /// Gets page unique identifier.
        /// </summary>
        public Guid PageIdentifier => this._pageIdentifier;

        #region Delegates to the Core.Document.Page

        public void Render(CanvasItemRenderer canvasItemRenderer)
            => SectionPage.Render((ICanvasItemRenderer)canvasItemRenderer);

        /// <summary>Gets a collection of <see cref="CanvasItem"/>'s currently on the canvas.</summary>
        public IList<CanvasItem> CanvasItems => SectionPage.CanvasItems;

        /// <summary>Gets a collection of <see cref="Font"/>'s.</summary>
        public FontsCollection Fonts => SectionPage.Fonts;

        public RectangleF EvaluationBounds => SectionPage.EvaluationBounds;

        public string[] EvaluationMessage => SectionPage.EvaluationMessage;

        public bool IsEval => SectionPage.IsEval;

        public IList Bookmarks => SectionPage.Bookmarks;

        /// <summary>Gets the page's margins.</summary>
        public Margins Margins => SectionPage.Margins;

        /// <summary>
        /// Gets width of the page.
        /// </summary>
        public float Width => SectionPage.Width;

        /// <summary>
        /// Gets height of the page.
        /// </summary>
        public float Height => SectionPage.Height;

        /// <summary>
        /// Identifies the unit of measure for this page.
        /// </summary>
        public Units Units => SectionPage.Units;

        /// <summary>Gets the Orientation of the paper.</summary>
        public PageOrientation Orientation => SectionPage.Orientation;

        /// <summary>
        /// Gets the size of the page.
        /// </summary>
        public SizeF Size => SectionPage.Size;

        /// <summary>Gets the synchronization object.</summary>
        public object SyncObj => SectionPage;

        #endregion
    }

    /// <summary>
    /// Holds a page list fixed at construction, which Pages and PagesCount return.
    /// </summary>
    internal class RangeFilteredDocument : IFilteredDocument
    {
        private readonly int _pagesCount;
        private readonly IEnumerable<IFilteredPage> _pages;

        public RangeFilteredDocument(IFilteredDocument document, string range, IDictionary<int, int> pagesMap)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            _pages = GetFilteredPages(range, document, pagesMap, out _pagesCount);
        }

        /// <summary>
        /// For a parsed list, numbers outside 1 to PagesCount are skipped, and the rest are added
        /// in list order with duplicates kept. On a 5-page document, "3,1,3" yields pages 3, 1, 3
        /// and the map {3: 0, 1: 1}, since a number already in the map is not overwritten. An
        /// unparsable list returns the source pages, and each page number n is mapped to n - 1.
        /// </summary>
        private static IEnumerable<IFilteredPage> GetFilteredPages(string range, IFilteredDocument sourceDocument,
            IDictionary<int, int> pagesMap, out int pagesCount)
        {
            // Passing the page count caps range ends, so "2-1000" on a 10-page document expands
            // only to 2 through 10.
            if (ParseCommaDelimitedPageList(range, sourceDocument.PagesCount, out var pageNumbers))
            {
                var res = new List<IFilteredPage>(pageNumbers.Length);
                foreach (var pageNumber in pageNumbers)
                {
                    if (pageNumber <= 0 || pageNumber > sourceDocument.PagesCount)
                        continue;

                    int docIndex = 0;
                    // Walks the source pages from the start for every number until it reaches
                    // index pageNumber - 1.
                    foreach (var docPage in sourceDocument.Pages)
                    {
                        if (pageNumber - 1 != docIndex)
                        {
                            docIndex++;
                            continue;
                        }

                        res.Add(docPage);
                        if (pagesMap != null && !pagesMap.ContainsKey(pageNumber))
                            pagesMap[pageNumber] = (res.Count - 1);
                        break;
                    }
                }
                pagesCount = res.Count;
                return res.AsReadOnly();
            }
            pagesCount = sourceDocument.PagesCount;
            if (pagesMap != null)
            {
                for (int i = 0; i < pagesCount; i++)
                {
                    pagesMap[i + 1] = i;
                }
            }
            // The source's own Pages sequence is returned.
            return sourceDocument.Pages;
        }

        /// <summary>
        /// Range ends are left uncapped.
        /// </summary>
        internal static bool ParseCommaDelimitedPageList(string rangeStr, out int[] pageNumbers)
        {
            return ParseCommaDelimitedPageList(rangeStr, int.MaxValue, out pageNumbers);
        }

        /// <summary>
        /// Returns false with null output for a null or empty string, for any character other than
        /// digits, spaces, commas and dashes, for an item starting with a dash, and for a number
        /// that fails to parse or overflows an int. Spaces around a number are accepted, but an
        /// item of only spaces fails.
        /// </summary>
        private static bool ParseCommaDelimitedPageList(string rangeStr, int maxPageNumber, out int[] pageNumbers)
        {
            if (string.IsNullOrEmpty(rangeStr))
            {
                pageNumbers = null;
                return false;
            }
            string numberStr = rangeStr;
            if (-1 != FindCharPosNotInSet(numberStr, " 0123456789,-"))
            {
                pageNumbers = null;
                return false;
            }
            ArrayList resultList = new ArrayList();
            string tempRangeStr = null;
            string tempStr = numberStr;
            int indexOfComma;
            do
            {
                indexOfComma = tempStr.IndexOf(',');
                if (tempRangeStr != null)
                    tempRangeStr = null;
                if (indexOfComma != -1)
                {
                    if (indexOfComma == 0)
                    {
                        // A comma at the start of the remainder is dropped, so "1,,2" reads as 1
                        // and 2.
                        tempStr = tempStr.Substring(indexOfComma + 1);
                        continue;
                    }
                    tempRangeStr = tempStr.Substring(0, indexOfComma);
                    tempStr = tempStr.Substring(indexOfComma + 1);
                    if (tempStr.Length == 0)
                    {
                        // A trailing comma ends the loop after this item, so "1," reads as 1.
                        tempStr = null;
                        indexOfComma = -1;
                    }
                }
                else
                    tempRangeStr = tempStr;
                int indexOfDash = tempRangeStr.IndexOf('-');
                if (indexOfDash == -1)
                {
                    int number;
                    try
                    {
                        number = System.Convert.ToInt32(tempRangeStr, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (System.FormatException)
                    {
                        pageNumbers = null;
                        return false;
                    }
                    catch (System.OverflowException)
                    {
                        pageNumbers = null;
                        return false;
                    }
                    resultList.Add(number);
                }
                else
                {
                    if (indexOfDash == 0)
                    {
                        pageNumbers = null;
                        return false;
                    }
                    string storeStart = tempRangeStr.Substring(0, indexOfDash);
                    // An empty end, as in "3-", fails to parse and rejects the whole list.
                    string storeEnd = tempRangeStr.Substring(indexOfDash + 1);
                    int start;
                    int end;
                    try
                    {
                        start = System.Convert.ToInt32(storeStart, System.Globalization.CultureInfo.InvariantCulture);
                        end = System.Convert.ToInt32(storeEnd, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (System.FormatException)
                    {
                        pageNumbers = null;
                        return false;
                    }
                    catch (System.OverflowException)
                    {
                        pageNumbers = null;
                        return false;
                    }
                    // Reversed ends work: "5-3" adds 3, 4, 5. Only the upper end is capped, and
                    // the long counter cannot overflow when that end is int.MaxValue.
                    long last = System.Math.Min(System.Math.Max(start, end), maxPageNumber);
                    for (long i = System.Math.Min(start, end); i <= last; i++)
                        resultList.Add((int)i);
                }
            } while (indexOfComma != -1);
            // Numbers keep the order written, duplicates included.
            pageNumbers = resultList.ToArray(typeof(int)) as int[];
            return true;
        }

        /// <summary>
        /// Returns the first index whose character is not in the set, or -1 when every character is
        /// in it, including for an empty string.
        /// </summary>
        private static int FindCharPosNotInSet(string searchStr, string setOfCharacters)
        {
            for (int i = 0; i < searchStr.Length; i++)
                if (setOfCharacters.IndexOf(searchStr[i]) == -1)
                    return i;
            return -1;
        }

        public IEnumerable<IFilteredPage> Pages => _pages;

        public int PagesCount => _pagesCount;
    }
}

/*
 * Arranges source pages for booklet printing. The constructor computes a table once, and each
 * entry in it is one output page holding two source page indexes, with -1 marking an empty slot.
 * CreateGetPages serves entries from that table, and CreateGetLayout strips the empty slots from
 * the base layout. The count and index methods read the same table, so their result reflects the
 * page count given at construction, not their argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class BookletPageLayout : PageLayoutBase
    {
        private const int DummyPageIndex = -1;
        private readonly IList<int>[] _layout;

        public BookletPageLayout(PageSetupModel pageSetup, Func<int, DocumentModel.PaperInfo> getPageInfo,
          double pagesGap, int knownPageCount)
          : base(pageSetup, getPageInfo, pagesGap)
        {
            _layout = GetBookletPageArrangement(knownPageCount);
        }

        public BookletPageLayout(PrintOptions printOptions, DocumentModel.PaperInfo paperInfo,
          Func<int, DocumentModel.PaperInfo> getPageInfo, int knownPageCount)
          : base(printOptions, paperInfo, getPageInfo)
        {
            _layout = GetBookletPageArrangement(knownPageCount);
        }

        protected override Func<int, IEnumerable<int>> CreateGetPages()
        {
            return index => _layout[index];
        }

        public override int GetFullPageCount(int pageCount)
        {
            return _layout.Length;
        }

        public override int GetRequiredPageCount(int pageCount)
        {
            return _layout.Length;
        }

        /// <summary>
        /// Scans the table in order and returns the first output page holding the source index, or
        /// -1 when no entry holds it.
        /// </summary>
        public override int GetTargetPageIndex(int sourcePageIndex)
        {
            for (int i = 0; i < _layout.Length; i++)
            {
                if (_layout[i].Contains(sourcePageIndex))
                    return i;
            }

            return -1;
        }

        protected override Func<int, IEnumerable<PageLayoutItem>> CreateGetLayout(double pagesGap)
        {
            var getLayout = base.CreateGetLayout(pagesGap);
            return index => getLayout(index).Where(item => !(item.PageIndex == DummyPageIndex));
        }

        /// <summary>
        /// Rounds up to whole sheets of four pages and gives two output sides per sheet, e.g. 5
        /// pages gives ceil(5/4) = 2 sheets and 4 sides; a single page stays 1, and 0 gives 0.
        /// </summary>
        private static int GetActualPageCount(int pageCount)
        {
            if (pageCount == 1)
                return pageCount;

            var result = (int)Math.Ceiling(pageCount / 4d);
            return result * 2;
        }

        private static IList<int>[] GetBookletPageArrangement(int pageCount)
        {
            var actualPages = GetActualPageCount(pageCount);

            var result = new IList<int>[actualPages];
            for (int i = 0; i < actualPages; ++i)
            {
                // Pairs side i with a page counted back from the end; for 8 pages the entries are
                // {7,0}, {1,6}, {5,2}, {3,4}, and indexes at or past the page count become the
                // empty marker.
                int pageNumber = actualPages * 2 - i - 1;
                if (pageNumber >= pageCount)
                    pageNumber = DummyPageIndex;

                bool isEven = (i % 2) == 0;
                result[i] = isEven ? new[] { pageNumber, i } : new[] { i, pageNumber };
            }

            return result;
        }
    }
}

/*
 * Lays out report pages as a printed booklet. The constructor builds a fixed table from the known
 * page count. Each entry is one sheet side holding two zero-based page indices, with -1 marking a
 * blank slot. The base layout gets each side's pages from this table, and the built layout drops
 * the blank slots. Page counts and page lookups all read the same table, so it must be built from
 * the final page count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class BookletPageLayout : MultiPageLayout
    {
        private readonly IList<int>[] _layout;
        private const int DummyPageIndex = -1;

        public BookletPageLayout(PageSetupModel pageSetup, Func<int, DocumentModel.PaperInfo> getPageInfo, double pagesGap, int knownPageCount)
            : base(pageSetup, getPageInfo, pagesGap)
        {
            _layout = GetBookletPageArrangement(knownPageCount);
        }

        public BookletPageLayout(PrintOptions printOptions, DocumentModel.PaperInfo paperInfo, Func<int, DocumentModel.PaperInfo> getPageInfo, int knownPageCount)
            : base(printOptions, paperInfo, getPageInfo)
        {
            _layout = GetBookletPageArrangement(knownPageCount);
        }

        protected override Func<int, IEnumerable<int>> CreateGetPages()
        {
            return index => _layout[index];
        }

        // in fact we are printing not pages, but leafs of book
        public override int GetFullPageCount(int pageCount)
        {
            // Returns the sheet-side count fixed at construction, not a value computed from the
            // argument.
            return _layout.Length;
        }

        public override int GetRequiredPageCount(int pageCount)
        {
            return _layout.Length;
        }

        public override int GetTargetPageIndex(int sourcePageIndex)
        {
            // Scans the table in order and returns the first sheet side holding the page. It
            // returns -1 when the page lies past the known count or the table is empty.
            for (int i = 0; i < _layout.Length; i++)
            {
                if (_layout[i].Contains(sourcePageIndex))
                        return i;
            }

            return DummyPageIndex;
        }

        protected override Func<int, IEnumerable<PageLayoutItem>> CreateGetLayout(double pagesGap)
        {
            Func<int, IEnumerable<PageLayoutItem>> getLayout = base.CreateGetLayout(pagesGap);
            return index => getLayout(index).Where(item => item.PageIndex != DummyPageIndex);
        }

        private static int GetActualPageCount(int pageCount)
        {
            if (pageCount == 1)
                return 1;
            // Each group of four pages fills two sheet sides. For example, 5 pages gives
            // Ceiling(1.25) * 2 = 4 sides, and 0 pages gives an empty table.
            return ((int)Math.Ceiling(pageCount / 4.0)) * 2;
        }

        private static IList<int>[] GetBookletPageArrangement(int pageCount)
        {
            int actualCount = GetActualPageCount(pageCount);
            IList<int>[] result = new IList<int>[actualCount];
            for (int i = 0; i < actualCount; i++)
            {
                // Pairs side i with the page mirrored from the end of the padded range. With 8
                // pages and 4 sides this gives {7,0}, {1,6}, {5,2}, {3,4}. Mirrored indices at or
                // past the real count become blanks, so 5 pages start with {-1,0}.
                int pi = actualCount * 2 - i - 1;
                if (pi >= pageCount)
                    pi = DummyPageIndex;
                // When i is even, the mirrored page goes first; when i is odd, it goes second.
                bool odd = i % 2 == 0;
                result[i] = odd ? new[] {pi, i} : new[] {i, pi};
            }

            return result;
        }
    }
}

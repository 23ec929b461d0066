/*
 * Places each source page alone on a two-slot spread: even indexes fill the second slot and odd
 * indexes the first, with -1 marking the empty slot, which CreateGetLayout strips from the base
 * layout. Page counts and index lookups pass through unchanged, because each source page maps to
 * its own output page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal sealed class SpreadPageLayout : PageLayoutBase
    {
        private const int DummyPageIndex = -1;

        public SpreadPageLayout(PrintOptions printOptions, DocumentModel.PaperInfo paperInfo, Func<int, DocumentModel.PaperInfo> getPageInfo)
          : base(printOptions, paperInfo, getPageInfo)
        {
        }

        public SpreadPageLayout(PageSetupModel pageSetup, Func<int, DocumentModel.PaperInfo> getPageInfo, double pagesGap)
          : base(pageSetup, getPageInfo, pagesGap)
        {
        }

        protected override Func<int, IEnumerable<int>> CreateGetPages()
        {
            // Uses the low bit for parity, e.g. 0 gives {-1, 0}, 1 gives {1, -1} and 2 gives {-1,
            // 2}.
            return pageIndex => (pageIndex & 1) == 0 ? new[] { DummyPageIndex, pageIndex } : new[] { pageIndex, DummyPageIndex };
        }

        protected override Func<int, IEnumerable<PageLayoutItem>> CreateGetLayout(double pagesGap)
        {
            var getLayout = base.CreateGetLayout(pagesGap);
            return index => getLayout(index).Where(item => !(item.PageIndex == DummyPageIndex));
        }

        public override int GetFullPageCount(int pageCount)
        {
            return pageCount;
        }

        public override int GetRequiredPageCount(int pageCount)
        {
            return pageCount;
        }

        public override int GetTargetPageIndex(int sourcePageIndex)
        {
            return sourcePageIndex;
        }
    }
}

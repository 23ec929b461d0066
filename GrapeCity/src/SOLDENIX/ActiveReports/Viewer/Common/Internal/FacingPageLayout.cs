/*
 * Lays out each report page alone on a two-slot spread. Even page indices go in the right slot
 * with a blank (-1) on the left, and odd ones go in the left slot with a blank on the right. The
 * built layout drops the blank slots, so only the real page is drawn. Page counts and index
 * mapping match the source one to one.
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
    internal sealed class FacingPageLayout : MultiPageLayout
    {
        private const int DummyPageIndex = -1;
        public FacingPageLayout(PrintOptions printOptions, DocumentModel.PaperInfo paperInfo, Func<int, DocumentModel.PaperInfo> getPageInfo)
            : base(printOptions, paperInfo, getPageInfo)
        {
        }

        public FacingPageLayout(PageSetupModel pageSetup, Func<int, DocumentModel.PaperInfo> getPageInfo, double pagesGap)
            : base(pageSetup, getPageInfo, pagesGap)
        {
        }

        protected override Func<int, IEnumerable<int>> CreateGetPages()
        {
            // Tests the low bit: page 0 gives {-1, 0} and page 3 gives {3, -1}.
            return pageIndex => (pageIndex & 1) == 0 ? new[] {DummyPageIndex, pageIndex} : new[] {pageIndex, DummyPageIndex};
        }

        protected override Func<int, IEnumerable<PageLayoutItem>> CreateGetLayout(double pagesGap)
        {
            Func<int, IEnumerable<PageLayoutItem>> getLayout = base.CreateGetLayout(pagesGap);
            return index => getLayout(index).Where(item => item.PageIndex != DummyPageIndex);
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

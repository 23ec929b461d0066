/*
 * Maps source pages onto target page layouts: it gives page counts, the size, orientation and
 * layout items of each target page, and for each source page its target index and a point
 * transform.
 */
using System.Collections.Generic;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model.PageSetup;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    internal interface IPageLayoutMapper
    {
        int GetFullPageCount(int pageCount);

        int GetRequiredPageCount(int pageCount);

        Size GetPageSize(int pageIndex);

        Orientation GetPageOrientation(int pageIndex);

        IEnumerable<PageLayoutItem> GetPageLayout(int pageIndex);

        int GetTargetPageIndex(int sourcePageIndex);

        IPointTransform GetTransform(int sourcePageIndex);
    }
}

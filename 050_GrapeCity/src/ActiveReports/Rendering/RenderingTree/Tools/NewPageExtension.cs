/*
 * Converts a StartNewPage setting into an EndSection page break: the odd and even page settings
 * map to their matching breaks, and any other value becomes a plain PageBreak.
 */
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
    public static class NewPageExtension
    {
        public static EndSection ToEndSection(this StartNewPage from)
        {
            switch (from)
            {
                case StartNewPage.OddPage:
                    return EndSection.PageBreakOdd;
                case StartNewPage.EvenPage:
                    return EndSection.PageBreakEven;
                default:
                    return EndSection.PageBreak;
            }
        }
    }
}

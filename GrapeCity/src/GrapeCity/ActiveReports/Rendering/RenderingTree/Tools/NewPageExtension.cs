using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Tools
{
    /// <summary>
    /// Extension methods for StartNewPage
    /// </summary>
    public static class NewPageExtension
    {
        /// <summary>
        /// Converts StartNewPage enum value to EndSection.
        /// </summary>
        public static EndSection ToEndSection(this StartNewPage from)
        {
            switch (from)
            {
                // Any value other than Odd or Even, including the default, maps to a plain page
                // break.
                case StartNewPage.Odd: return EndSection.PageBreakOdd;
                case StartNewPage.Even: return EndSection.PageBreakEven;
                default: return EndSection.PageBreak;
            }
        }
    }
}

/*
 * Holds the left, top, right and bottom margins of a fixed page, as filled in by LayoutPage.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class FplMarginSet
    {
        public Length Left;
        public Length Top;
        public Length Right;
        public Length Bottom;
    }
}

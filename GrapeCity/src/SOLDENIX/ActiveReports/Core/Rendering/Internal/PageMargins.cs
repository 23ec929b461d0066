/*
 * A mutable holder for a page's four margin lengths, one per side.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class PageMargins
{
    public Length Left;
    public Length Top;
    public Length Right;
    public Length Bottom;
}

/*
 * Grid line settings for an axis: the enabled and interval expressions, which start null, and a
 * style.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartGridLines
    {
        public ExpressionInfo Enabled;
        public ExpressionInfo Interval;
        public Style Style = new Style();
    }
}

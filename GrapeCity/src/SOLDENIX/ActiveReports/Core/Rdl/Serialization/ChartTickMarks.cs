/*
 * Tick mark settings for an axis: enabled, interval, type and length expressions, which all start
 * null, plus a style.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartTickMarks
    {
        public ExpressionInfo Enabled;
        public ExpressionInfo Interval;
        public ExpressionInfo Type;
        public ExpressionInfo Length;
        public Style Style = new Style();
    }
}

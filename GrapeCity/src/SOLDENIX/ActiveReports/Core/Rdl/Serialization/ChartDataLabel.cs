/*
 * Holds the settings of one chart data label as fields. Position and Rotation start null, while
 * the label's style object is created together with the label and is never null.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    /// <summary>
    /// Data labels start hidden, with empty value and tooltip.
    /// </summary>
    internal sealed class ChartDataLabel
    {
        public ExpressionInfo Position;
        public ExpressionInfo Rotation;
        public ExpressionInfo Visible = ExpressionInfo.Parse("false");
        public Style Style = new Style();
        public ExpressionInfo Value = ExpressionInfo.EmptyString;
        public ExpressionInfo Tooltip = ExpressionInfo.EmptyString;
    }
}

/*
 * Holds the read-in state of one chart data point: its values, label, action, style, marker,
 * tooltip and legend entry. Most members start with defaults; the point values stay null until
 * assigned.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartDataPoint2
    {
        /// <summary>
        /// Stays null until assigned, unlike the other object fields here, so code reading a point
        /// must check it.
        /// </summary>
        public ChartPointValues ChartDataPointValues;
        public string DataElementName;
        public ChartDataLabel ChartDataLabel = new ChartDataLabel();
        public Action Action = new Action();
        public Style Style = new Style();
        public ChartMarker Marker = new ChartMarker();
        public DataElementOutput DataElementOutput = DataElementOutput.Output;
        public ExpressionInfo ToolTip = ExpressionInfo.EmptyString;
        public ChartLegendItem ChartItemInLegend = new ChartLegendItem();
        public ChartDataPoint2()
        {
            // Overrides whatever default the new Style gives its border color with an expression
            // built from an empty string.
            this.Style.BorderColor.Default = ExpressionInfo.FromString(string.Empty);
        }
    }
}

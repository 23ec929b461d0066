/*
 * Holds the settings of one chart axis as public fields for the serializer to fill in. Grid lines
 * and tick marks come as separate major and minor objects, each carrying its own style.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    /// <summary>
    /// Axis settings as expressions; unset settings stay null, while the style, title, grid lines
    /// and tick marks always exist.
    /// </summary>
    internal sealed class ChartAxis
    {
        public ExpressionInfo Visible;
        public ExpressionInfo Reverse;
        public ExpressionInfo CrossAt;
        public ExpressionInfo Min;
        public ExpressionInfo Max;
        public ExpressionInfo LogScale;
        public ExpressionInfo LogBase;
        public ExpressionInfo HideLabels;
        public ExpressionInfo LabelsAngle;
        public ExpressionInfo Interval;
        /// <summary>
        /// Location and Name are plain strings rather than expressions, and they start null.
        /// </summary>
        public string Location;
        public string Name;
        public Style Style = new Style();
        public ChartTitle2 Title = new ChartTitle2();
        public ChartGridLines MajorGridLines = new ChartGridLines();
        public ChartTickMarks MajorTickMarks = new ChartTickMarks();
        /// <summary>
        /// Minor settings are separate instances from the major ones, so changing one set leaves
        /// the other unchanged.
        /// </summary>
        public ChartGridLines MinorGridLines = new ChartGridLines();
        public ChartTickMarks MinorTickMarks = new ChartTickMarks();
    }
}

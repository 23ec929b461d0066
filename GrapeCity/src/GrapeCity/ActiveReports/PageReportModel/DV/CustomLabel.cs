using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Specifies a custom label displayed on gauges.
    /// </summary>
    public class CustomLabel
    {
        /// <summary>
        /// Gets or sets X.
        /// </summary>
        public Length OffsetX { get; set; }

        /// <summary>
        /// Gets or sets Y.
        /// </summary>
        public Length OffsetY { get; set; }

        /// <summary>
        /// Specifies the context object -- style and the position.
        /// </summary>
        public Style Style { get; set; } = new Style();

        /// <summary>
        /// Specifies the text of the label.
        /// </summary>
        public ExpressionInfo Text { get; set; } = ExpressionInfo.EmptyString;
    }
}

using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// Specifies the pointer -- such as gauge, needle.
    /// </summary>
    public class Pointer
    {
        /// <summary>
        /// Specifies the width of the needle.
        /// </summary>
        public Length NeedleWidth { get; set; }

        /// <summary>
        /// Specifies the width of needle pin.
        /// </summary>
        public Length NeedlePinWidth { get; set; }

        /// <summary>
        /// Specifies the end angle of the gauge.
        /// </summary>
        public ExpressionInfo End { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Specifies the style of pointer.
        /// </summary>
        public Style Style { get; set; } = new Style
        {
            BackgroundColor = "Black"
        };
    }
}

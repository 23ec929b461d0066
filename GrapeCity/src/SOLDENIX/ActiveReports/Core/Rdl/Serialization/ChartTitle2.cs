/*
 * Chart title settings with defaults: "Center" text alignment and position, empty caption, and 8pt
 * font.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal class ChartTitle2
    {
        public ExpressionInfo TextAlign = ExpressionInfo.FromString("Center");
        public ExpressionInfo Position = ExpressionInfo.FromString("Center");
        public ExpressionInfo Caption = ExpressionInfo.EmptyString;
        public Style Style = new Style();

        public ChartTitle2()
        {
            // The title font is set by parsing "8pt", while the legend builds its font size with
            // FromString.
            this.Style.FontSize = ExpressionInfo.Parse("8pt");
        }
    }
}

/*
 * Legend settings with defaults applied on creation: not hidden, placed at "Right", with an 8pt
 * font. The title stays null until set.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartLegend2
    {
        public ChartTitle2 Title;
        public ExpressionInfo MaxAutoSize;
        public string Name;
        public ExpressionInfo Hidden = ExpressionInfo.Parse("false");
        public Style Style = new Style();
        public string Position = "Right";

        public ChartLegend2()
        {
            // The legend font size starts as the literal string expression "8pt".
            this.Style.FontSize = ExpressionInfo.FromString("8pt");
        }
    }
}

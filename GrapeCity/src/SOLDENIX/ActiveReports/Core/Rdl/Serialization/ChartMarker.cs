/*
 * Marker settings for a data point: the type starts as the parsed "None", the size as "4pt", and
 * the style is empty.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartMarker
    {
        public ExpressionInfo Type = ExpressionInfo.Parse("None");
        public ExpressionInfo Size = ExpressionInfo.Parse("4pt");
        public Style Style = new Style();
    }
}

/*
 * Returns true only for the Bar, Line and Area chart types, and false for every other ChartType
 * value.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal static class ChartTypeExtensions
    {
        public static bool IsMixable(this ChartType chartType)
        {
            return chartType == ChartType.Bar ||
                chartType == ChartType.Line ||
                chartType == ChartType.Area;
        }
    }
}

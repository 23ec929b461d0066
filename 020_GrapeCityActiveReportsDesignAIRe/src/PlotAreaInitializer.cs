/*
 * Makes sure a chart has a plot area, creating one from the factory only when it is missing, so
 * any axes already added stay in place. A null chart or context changes nothing.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal static class PlotAreaInitializer
    {
        internal static void AddBar(Chart chart, ChartBuildContext template, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null || template == null)
            {
                return;
            }

            if (chart.PlotArea == null)
            {
                chart.PlotArea = chartElementsFactory.CreatePlotArea();
            }
        }
    }
}

/*
 * Makes sure the chart has a plot area, creating one through the factory when it is missing,
 * whether or not the template has axes.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

    internal static class ChartBar
    {
        internal static void AddBar(Chart chart, ChartTemplateContext template, ChartElementsFactory chartElementsFactory)
        {
            if (chart == null || template == null)
            {
                return;
            }

            // Runs after AddAxes in the builders, so it only fills the gap left when the template
            // had no axes.
            if (chart.PlotArea == null) 
            {
                chart.PlotArea = chartElementsFactory.CreatePlotArea();
            }
        }
    }
}

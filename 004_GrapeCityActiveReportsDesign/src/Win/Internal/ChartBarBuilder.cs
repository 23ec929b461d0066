/*
 * Makes sure a chart has a plot area. It creates one from the factory only when chart and template
 * are given and no plot area exists yet, so an existing plot area is kept.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

internal static class ChartBarBuilder
{
	internal static void AddBar(Chart chart, ChartTemplateContext template, ChartElementsFactory chartElementsFactory)
	{
		if (chart != null && template != null && chart.PlotArea == null)
		{
			chart.PlotArea = chartElementsFactory.CreatePlotArea();
		}
	}
}

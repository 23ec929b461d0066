/*
 * Ensures the chart has a plot area, creating an empty one only when it is missing and both chart
 * and context are non-null. An existing plot area is kept.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
	internal static class PlotAreaBuilder
	{
		internal static void AddBar(Chart chart, ChartTemplateContext context)
		{
			bool flag = chart == null || context == null;
			if (!flag)
			{
				bool flag2 = chart.PlotArea == null;
				if (flag2)
				{
					chart.PlotArea = ChartFactory.CreatePlotArea();
				}
			}
		}
	}
}

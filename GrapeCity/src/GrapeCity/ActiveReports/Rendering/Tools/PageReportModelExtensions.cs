/*
 * Reports whether a chart is of the Pie, Doughnut, Funnel or Pyramid type; every other chart type
 * gives false.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;

	public static class PageReportModelExtensions
	{
	    public static bool IsOneFigureChart(this Chart Chart)
	    {
	        return Chart.Type == ChartType.Pie || Chart.Type == ChartType.Doughnut || Chart.Type == ChartType.Funnel || Chart.Type == ChartType.Pyramid;
	    }
	}
}

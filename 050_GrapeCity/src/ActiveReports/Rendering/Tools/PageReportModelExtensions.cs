/*
 * Reports whether a page report chart's type is doughnut, pie, funnel or pyramid, the four types
 * this code counts as one-figure charts.
 */
using System;
using PM = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	[Obsolete("Will be made internal. Must not be used.")]
	public static class PageReportModelExtensions
	{
		public static Boolean IsOneFigureChart(this PM.Chart chart)
		{
			return chart.Type == PM.ChartType.Doughnut ||
				   chart.Type == PM.ChartType.Pie ||
				   chart.Type == PM.ChartType.Funnel ||
				   chart.Type == PM.ChartType.Pyramid;
		}
	}
}

/*
 * Helpers for charts: one formats a value the way the chart's text layout service does, and the
 * others sort ChartType values into groups. The collection uses one of these groups to choose the
 * order in which point definitions are looked up.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Chart = GrapeCity.ActiveReports.Rendering.Components.Chart.Chart;
	internal static class ChartExtensions2
	{
		public static string FormatString(this Chart chart, object value)
		{
			// If the rendering context provides no text layout service, the fallback is plain
			// ToString.
			ITextLayoutService textLayoutService = (ITextLayoutService)chart.RenderingContext.GetService(typeof(ITextLayoutService));
			if (textLayoutService == null)
			{
				return value.ToString();
			}
			// The general service is narrowed to one for this chart before formatting, and an
			// empty format string is passed.
			textLayoutService = textLayoutService.GetTextLayoutService(chart);
			return textLayoutService.Format(value, string.Empty);
		}

		/// <summary>
		/// True only for Pie, Doughnut, Funnel and Pyramid. These are the types whose ChartData is
		/// indexed category-first.
		/// </summary>
		internal static bool UsesCategoryMajorLayout(this ChartType chartType)
		{
			if (!IsPieDoughnutChart(chartType) && chartType != ChartType.Funnel)
			{
				return chartType == ChartType.Pyramid;
			}
			return true;
		}

		public static bool IsPieDoughnutChart(this ChartType chartType)
		{
			if (chartType != ChartType.Pie)
			{
				return chartType == ChartType.Doughnut;
			}
			return true;
		}

		/// <summary>
		/// True only for ThreeLineBreak, Kagi, PointAndFigure and Renko.
		/// </summary>
		public static bool IsPriceChangeChart(this ChartType chartType)
		{
			if (chartType != ChartType.ThreeLineBreak && chartType != ChartType.Kagi && chartType != ChartType.PointAndFigure)
			{
				return chartType == ChartType.Renko;
			}
			return true;
		}
	}
}

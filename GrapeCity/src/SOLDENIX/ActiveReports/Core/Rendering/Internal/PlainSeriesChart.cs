/*
 * A series renderer for charts whose categories and series are flat member lists. It fetches
 * category members and legend text by index from the chart's plain lists and looks up each data
 * point in the chart's data point collection.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
	using ChartSubtype = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype;
	/// <summary>
	/// Implements a chart component whose series and categories are plain member lists.
	/// </summary>
	internal sealed class PlainSeriesChart : SeriesRenderer
	{
		public PlainSeriesChart(ChartRendererBase chart, ChartType type, ChartSubtype subtype, int defaultPalette)
			: base(chart, type, subtype, defaultPalette)
		{
		}

		/// <inheritdoc />
		protected override IChartMember GetCategoryMember(int index)
		{
			return Chart.PlainCategoryMembers[index];
		}

		/// <inheritdoc />
		protected override string GetLegendText(int index)
		{
			// A series with an empty category path gets the text "Series 1", so several unnamed
			// series share the same legend text.
			string result = BuildCategoryPath(Chart.PlainSeriesMembers[index]);
			return string.IsNullOrEmpty(result) ? "Series 1" : result;
		}

		/// <inheritdoc />
		protected override IChartDataPoint GetDataPoint(int seriesIndex, int categoryIndex)
		{
			// The collection is indexed with the category first and the series second, which is
			// the reverse of this method's parameter order.
			return Chart.DataPointCollection[categoryIndex, seriesIndex];
		}
	}
}

/*
 * Describes a sparkline's type, series, markers, range band, line and fill styles and maximum
 * column width, with constant property names for these settings.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
	public interface ISparklineChart
	{
		SparklineType SparklineType { get; }

		Series Series { get; }

		bool MarkerVisibility { get; }

		Color MarkerColor { get; }

		Range Range { get; }

		bool RangeVisibility { get; }

		Dashboard.LineStyle LineStyle { get; }

		Dashboard.FillStyle FillStyle { get; }

		PageReportModel.Length MaximumColumnWidth { get; }
	}

	public static class SparklineChartConstants
	{
		public const string TypePropertyName = "sparkline:Type";
		public const string MarkerVisibilityPropertyName = "sparkline:Marker.Visibility";
		public const string MarkerColorPropertyName = "sparkline:Marker.Color";
		public const string ChartStylePropertyName = "sparkline:ChartStyle";
		public const string RangePropertyName = "sparkline:Range";
		public const string RangeVisibilityPropertyName = "sparkline:RangeVisibility";
		public const string MaxColumnWidthPropertyName = "sparkline:MaximumColumnWidth";
		/// <summary>
		/// Every name above starts with this same prefix.
		/// </summary>
		public const string SparklineChartPrefix = "sparkline:";
	}

	public enum SparklineType
	{
		/// <summary>
		/// Line is 0, so it is the default SparklineType.
		/// </summary>
		Line = 0,
		Columns = 1,
		Whiskers = 2,
		Area = 3,
		StackedBar = 4
	}
}

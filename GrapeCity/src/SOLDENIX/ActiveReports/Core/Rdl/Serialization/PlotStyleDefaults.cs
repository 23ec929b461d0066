/*
 * Fills border defaults for the line-drawing plot types after deserialization. It keeps explicit
 * values and replaces inherited ones.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;
	internal static class PlotStyleDefaults
	{
		/// <summary>
		/// Candlestick and HighLowOpenClose borders are rebuilt only when their style is inherited.
		/// Line and RadarLine borders are always rebuilt, with an empty colour default in place of
		/// Black.
		/// </summary>
		public static void CorrectPlotDefaults(Plot plot)
		{
			if (plot.PlotChartType == PlotChartType.Candlestick || plot.PlotChartType == PlotChartType.HighLowOpenClose)
			{
				if (plot.Config.Style.Border.Style.IsInheritedValue())
				{
					plot.Config.Style.Border = GetDefaultLineStyle(plot.Config.Style.Border);
				}
			}
			if(plot.PlotChartType == PlotChartType.Line||plot.PlotChartType == PlotChartType.RadarLine)
			{
				plot.Config.Style.Border = GetDefaultLineStyle(plot.Config.Style.Border, null, "");
			}
		}

		/// <summary>
		/// Returns a new Border and leaves the input untouched. Each of width, colour and style
		/// keeps its own value unless inherited, falling back to the given default or to 1pt, Black
		/// and Solid.
		/// </summary>
		public static Border GetDefaultLineStyle(Border border, string width = null, string color = null, string style = null)
		{
			return new Border
			{
				Width = InheritOrDefault(border.Width, width??"1pt"),
				Color = InheritOrDefault(border.Color, color??"Black"),
				Style = InheritOrDefault(border.Style, style??"Solid")
			};
		}

		private static ExpressionInfo InheritOrDefault(ExpressionInfo value, string defaultValue)
		{
			if (value.IsInheritedValue())
			{
				return ExpressionInfo.Parse(defaultValue);
			}
			return value;
		}
	}
}

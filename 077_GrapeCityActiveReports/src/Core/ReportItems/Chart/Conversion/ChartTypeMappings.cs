/*
 * Lookup tables that map classic chart settings onto the target chart definition: plot types,
 * label and legend positions, marker shapes, title alignment, legend orientation and axis label
 * angles. Most tables collapse several classic values into one target value, so conversion through
 * them loses detail and cannot be reversed. ToPlotType is the only method and wraps the two
 * plot-type tables.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using Definition;
	using System;
	using System.Collections.Generic;
	using PageReportModel;

	internal static class ChartTypeMappings
	{
		/// <summary>
		/// Stock charts pick the plot type by subtype and all other types by chart type. A missing
		/// key raises KeyNotFoundException, which the catch turns into a plain Exception naming the
		/// chart type, as for Stock with Plain.
		/// </summary>
		internal static Definition.PlotType ToPlotType(ChartType chartType, ChartSubtype subtype)
		{
			try
			{
				return chartType == ChartType.Stock ? StockChartSubTypeToDVPlotChartType[subtype] : ChartTypeToDVPlotChartType[chartType];
			}
			catch
			{
				throw new Exception(string.Format("Chart type '{0}' cannot be converted to DV chart", chartType));
			}
		}

		/// <summary>
		/// DotPlot becomes Scatter and Doughnut becomes Pie; ToPlotType never reads the Stock entry
		/// here because Stock goes through the subtype table.
		/// </summary>
		internal static Dictionary<ChartType, Definition.PlotType> ChartTypeToDVPlotChartType =
			new Dictionary<ChartType, Definition.PlotType>()
			{
				{ ChartType.Area, Definition.PlotType.Area },
				{ ChartType.Bar, Definition.PlotType.Bar },
				{ ChartType.Bubble, Definition.PlotType.Bubble },
				{ ChartType.Column, Definition.PlotType.Column },
				{ ChartType.DotPlot, Definition.PlotType.Scatter },
				{ ChartType.Doughnut, Definition.PlotType.Pie},
				{ ChartType.Funnel, Definition.PlotType.Funnel},
				{ ChartType.Gantt, Definition.PlotType.Gantt},
				{ ChartType.Line, Definition.PlotType.Line},
				{ ChartType.Pie, Definition.PlotType.Pie},
				{ ChartType.Pyramid, Definition.PlotType.Pyramid},
				{ ChartType.Scatter, Definition.PlotType.Scatter},
				{ ChartType.Stock, Definition.PlotType.HighLowOpenClose}
			};

		internal static Dictionary<ChartSubtype, Definition.PlotType> StockChartSubTypeToDVPlotChartType =
			new Dictionary<ChartSubtype, Definition.PlotType>()
			{
				{ ChartSubtype.Candlestick, Definition.PlotType.Candlestick },
				{ ChartSubtype.OpenHighLowClose, Definition.PlotType.HighLowOpenClose },
				{ ChartSubtype.HighLowClose, Definition.PlotType.HighLowClose},
			};

		/// <summary>
		/// Only the vertical part of a position survives: the three Top positions go Outside,
		/// Center stays Center, Auto stays Auto, and the rest go Inside.
		/// </summary>
		internal static Dictionary<PageReportModel.Position, TextPosition> ClassicLabelPositionToDvLabelPosition =
			new Dictionary<PageReportModel.Position, TextPosition>()
			{
				{ PageReportModel.Position.Auto, TextPosition.Auto },
				{ PageReportModel.Position.Bottom, TextPosition.Inside },
				{ PageReportModel.Position.BottomLeft, TextPosition.Inside },
				{ PageReportModel.Position.BottomRight, TextPosition.Inside },
				{ PageReportModel.Position.Center, TextPosition.Center },
				{ PageReportModel.Position.Left, TextPosition.Inside },
				{ PageReportModel.Position.Right, TextPosition.Inside },
				{ PageReportModel.Position.Top, TextPosition.Outside},
				{ PageReportModel.Position.TopLeft, TextPosition.Outside },
				{ PageReportModel.Position.TopRight, TextPosition.Outside }
			};

		/// <summary>
		/// Shapes are renamed, for example Circle to Dot, Cross to X and Square to Box; None also
		/// maps to Dot.
		/// </summary>
		internal static Dictionary<MarkerType, Definition.MarkerShape> MarkerTypeToDVSymbolType =
			new Dictionary<MarkerType, Definition.MarkerShape>()
			{
				{ MarkerType.Auto, MarkerShape.Auto },
				{ MarkerType.Circle, MarkerShape.Dot },
				{ MarkerType.Cross, MarkerShape.X },
				{ MarkerType.Diamond, MarkerShape.Diamond },
				{ MarkerType.None, MarkerShape.Dot },
				{ MarkerType.Square, MarkerShape.Box },
				{ MarkerType.Triangle, MarkerShape.Triangle }
			};

		/// <summary>
		/// Near and Far become left and right alignment of the title.
		/// </summary>
		internal static Dictionary<TitlePosition, HAlign> TitlePositionToPadding =
			new Dictionary<TitlePosition, HAlign>()
			{
				{ TitlePosition.Center, HAlign.Center },
				{ TitlePosition.Near, HAlign.Left },
				{ TitlePosition.Far, HAlign.Right },
			};

		/// <summary>
		/// Keeps only the side of the legend and drops the alignment along it: BottomLeft,
		/// BottomCenter and BottomRight all give Bottom.
		/// </summary>
		internal static Dictionary<LegendPosition, Definition.Position> LegendPositionToDvPosition =
			new Dictionary<LegendPosition, Definition.Position>()
			{
				{ LegendPosition.BottomLeft, Definition.Position.Bottom },
				{ LegendPosition.BottomRight, Definition.Position.Bottom },
				{ LegendPosition.BottomCenter, Definition.Position.Bottom },
				{ LegendPosition.RightBottom, Definition.Position.Right },
				{ LegendPosition.RightCenter, Definition.Position.Right },
				{ LegendPosition.RightTop, Definition.Position.Right },
				{ LegendPosition.LeftBottom, Definition.Position.Left },
				{ LegendPosition.LeftCenter, Definition.Position.Left },
				{ LegendPosition.LeftTop, Definition.Position.Left },
				{ LegendPosition.TopCenter, Definition.Position.Top },
				{ LegendPosition.TopLeft, Definition.Position.Top },
				{ LegendPosition.TopRight, Definition.Position.Top }
			};

		/// <summary>
		/// Table has no orientation of its own and lays out horizontally like Row.
		/// </summary>
		internal static Dictionary<LegendLayout, Orientation> ClassicLegendLayoutToDvOrientation =
			new Dictionary<LegendLayout, Orientation>()
			{
				{ LegendLayout.Column, Orientation.Vertical },
				{ LegendLayout.Row, Orientation.Horizontal },
				{ LegendLayout.Table, Orientation.Horizontal }
			};

		/// <summary>
		/// Angles are in degrees. Angled is fixed at 45, and Stacked, Auto and Horizontal all give
		/// 0, meaning no rotation.
		/// </summary>
		internal static Dictionary<AxisLabelOrientation, int> LabelTextOrientationToAngle =
			new Dictionary<AxisLabelOrientation, int>()
			{
				{ AxisLabelOrientation.Rotated90, 90 },
				{ AxisLabelOrientation.Rotated270, 270 },
				{ AxisLabelOrientation.Angled, 45 },
				{ AxisLabelOrientation.Stacked, 0 },
				{ AxisLabelOrientation.Auto, 0 },
				{ AxisLabelOrientation.Horizontal, 0 }
			};
	}
}

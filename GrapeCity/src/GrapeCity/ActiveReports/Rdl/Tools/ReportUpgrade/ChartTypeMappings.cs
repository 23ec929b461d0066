using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using HAlign = GrapeCity.DataVisualization.Options.HAlign;
using Orientation = GrapeCity.DataVisualization.Chart.Orientation;
using Position = GrapeCity.ActiveReports.PageReportModel.Position;
using TextPosition = GrapeCity.DataVisualization.Options.TextPosition;

namespace GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade
{
	/// <summary>
	/// The tables by which ReportItemsTransformer turns a classic chart into a DV chart; each maps one
	/// classic enum to its nearest counterpart of the DV chart model. The chart type itself and the
	/// sort direction go through the RDL serializers' ChartTypeMapper and SortDirectionMapper.
	/// </summary>
	internal static class ChartTypeMappings
	{
		internal static ChartTypeInfo GetChartTypeInfo(PageReportModel.ChartType chartType, ChartSubtype subtype)
			=> ChartTypeMapper.GetInfo(chartType.ToString(), subtype.ToString());

		internal static Dictionary<SortByDirection, SortType> SortByDirectionToDVSortType => SortDirectionMapper.SortByDirectionToDVSortType;

		/// <summary>
		/// The stock subtypes that have a DV plot of their own.
		/// </summary>
		internal static Dictionary<ChartSubtype, PlotChartType> StockChartSubTypeToDVPlotChartType =
			new Dictionary<ChartSubtype, PlotChartType>()
			{
				{ ChartSubtype.Candlestick, PlotChartType.Candlestick },
				{ ChartSubtype.OpenHighLowClose, PlotChartType.HighLowOpenClose },
				{ ChartSubtype.HighLowClose, PlotChartType.HighLowClose },
			};

		/// <summary>
		/// Only the vertical part of the classic position survives: bottom, left and right go
		/// inside, top goes outside.
		/// </summary>
		internal static Dictionary<Position, TextPosition> ClassicLabelPositionToDvLabelPosition =
			new Dictionary<Position, TextPosition>()
			{
				{ Position.Auto, TextPosition.Auto },
				{ Position.Bottom, TextPosition.Inside },
				{ Position.BottomLeft, TextPosition.Inside },
				{ Position.BottomRight, TextPosition.Inside },
				{ Position.Center, TextPosition.Center },
				{ Position.Left, TextPosition.Inside },
				{ Position.Right, TextPosition.Inside },
				{ Position.Top, TextPosition.Outside },
				{ Position.TopLeft, TextPosition.Outside },
				{ Position.TopRight, TextPosition.Outside }
			};

		/// <summary>
		/// None maps to Dot rather than to no marker.
		/// </summary>
		internal static Dictionary<MarkerType, SymbolShape> MarkerTypeToDVSymbolType =
			new Dictionary<MarkerType, SymbolShape>()
			{
				{ MarkerType.Auto, SymbolShape.Auto },
				{ MarkerType.Circle, SymbolShape.Dot },
				{ MarkerType.Cross, SymbolShape.X },
				{ MarkerType.Diamond, SymbolShape.Diamond },
				{ MarkerType.None, SymbolShape.Dot },
				{ MarkerType.Square, SymbolShape.Box },
				{ MarkerType.Triangle, SymbolShape.Triangle }
			};

		internal static Dictionary<TitlePosition, HAlign> TitlePositionToPadding =
			new Dictionary<TitlePosition, HAlign>()
			{
				{ TitlePosition.Center, HAlign.Center },
				{ TitlePosition.Near, HAlign.Left },
				{ TitlePosition.Far, HAlign.Right },
			};

		internal static Dictionary<LegendPosition, Position> LegendPositionToDvPosition =
			new Dictionary<LegendPosition, Position>()
			{
				{ LegendPosition.BottomLeft, Position.Bottom },
				{ LegendPosition.BottomRight, Position.Bottom },
				{ LegendPosition.BottomCenter, Position.Bottom },
				{ LegendPosition.RightBottom, Position.Right },
				{ LegendPosition.RightCenter, Position.Right },
				{ LegendPosition.RightTop, Position.Right },
				{ LegendPosition.LeftBottom, Position.Left },
				{ LegendPosition.LeftCenter, Position.Left },
				{ LegendPosition.LeftTop, Position.Left },
				{ LegendPosition.TopCenter, Position.Top },
				{ LegendPosition.TopLeft, Position.Top },
				{ LegendPosition.TopRight, Position.Top }
			};

		/// <summary>
		/// AutoTable has no direct counterpart and is laid out as a horizontal row.
		/// </summary>
		internal static Dictionary<LegendLayout, Orientation> ClassicLegendLayoutToDvOrientation =
			new Dictionary<LegendLayout, Orientation>()
			{
				{ LegendLayout.Column, Orientation.Vertical },
				{ LegendLayout.Row, Orientation.Horizontal },
				{ LegendLayout.AutoTable, Orientation.Horizontal }
			};

		/// <summary>
		/// Stacked and Auto have no angle in the DV model and are drawn horizontally at 0 degrees;
		/// Vertical text reads at 90 degrees, Rotated text at 270.
		/// </summary>
		internal static Dictionary<AxisLabelOrientation, int> LabelTextOrientationToAngle =
			new Dictionary<AxisLabelOrientation, int>()
			{
				{ AxisLabelOrientation.Vertical, 90 },
				{ AxisLabelOrientation.Rotated, 270 },
				{ AxisLabelOrientation.Angled, 45 },
				{ AxisLabelOrientation.Stacked, 0 },
				{ AxisLabelOrientation.Auto, 0 },
				{ AxisLabelOrientation.Horizontal, 0 }
			};
	}
}

/*
 * Translates an RDL chart type string and subtype string into a ChartTypeInfo holding the chart
 * type, plot type, plot subtype, detail grouping and default sort. GetInfo first sets the first
 * three from the type and subtype, then derives grouping from the resolved plot subtype and
 * sorting from the raw subtype string. IsOneFigure sorts plot types into single-figure kinds and
 * the rest.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel.DV;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ChartTypeMapper
	{
		/// <summary>
		/// True for exactly ten plot types: pie, pyramid, funnel, the four radar kinds, the two
		/// polar kinds and Gantt.
		/// </summary>
		public static bool IsOneFigure(this ChartTypeInfo typeinfo)
		{
			if (typeinfo.PlotChartType == PlotChartType.Pie ||
				typeinfo.PlotChartType == PlotChartType.Pyramid ||
				typeinfo.PlotChartType == PlotChartType.Funnel ||
				typeinfo.PlotChartType == PlotChartType.RadarArea ||
				typeinfo.PlotChartType == PlotChartType.RadarBubble ||
				typeinfo.PlotChartType == PlotChartType.RadarLine ||
				typeinfo.PlotChartType == PlotChartType.RadarScatter ||
				typeinfo.PlotChartType == PlotChartType.PolarBar ||
				typeinfo.PlotChartType == PlotChartType.Gantt ||
				typeinfo.PlotChartType == PlotChartType.PolarColumn)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A null or unknown type, or a subtype a case does not match, leaves Type, PlotChartType
		/// and PlotChartSubType at their defaults. The two derived fields are still computed, so
		/// "Range" with subtype "Error" returns defaults plus the grouping and sort that the
		/// default subtype and "Error" give.
		/// </summary>
		public static ChartTypeInfo GetInfo(string type, string subtype)
		{
			ChartTypeInfo result = default(ChartTypeInfo);
			if (type != null)
			{
				switch (type)
				{
				case "Area":
					result.Type = ChartType.Area;
					result.PlotChartType = PlotChartType.Area;
					// "Stacked" and "PercentStacked" both become Stacked, and any other subtype
					// becomes Plain.
					result.PlotChartSubType = ParseSubtype(subtype);
					break;
				case "Line":
					result.Type = ChartType.Line;
					result.PlotChartType = PlotChartType.Line;
					// Line ignores the subtype and is always Clustered, which gives Cluster
					// grouping.
					result.PlotChartSubType = PlotChartSubtype.Clustered;
					break;
				case "Polar":
					if (subtype == "Radar")
					{
						result.Type = ChartType.Area;
						result.PlotChartType = PlotChartType.RadarArea;
						result.PlotChartSubType = PlotChartSubtype.Plain;
					}
					// Only "Plain" or the empty string match here; a null subtype matches no
					// branch and falls through to defaults. The same holds for Scatter.
					if (subtype == "Plain" || subtype == "")
					{
						result.Type = ChartType.Line;
						result.PlotChartType = PlotChartType.RadarLine;
						result.PlotChartSubType = PlotChartSubtype.Plain;
					}
					break;
				case "Range":
					if (subtype == "Stock")
					{
						result.Type = ChartType.HighLowOpenClose;
						result.PlotChartType = PlotChartType.HighLowOpenClose;
						result.PlotChartSubType = PlotChartSubtype.Plain;
					}
					if (subtype == "BoxPlot")
					{
						result.Type = ChartType.Candlestick;
						result.PlotChartType = PlotChartType.Candlestick;
						result.PlotChartSubType = PlotChartSubtype.Plain;
					}
					if (subtype == "Candlestick")
					{
						result.Type = ChartType.Candlestick;
						result.PlotChartType = PlotChartType.Candlestick;
						result.PlotChartSubType = PlotChartSubtype.Clustered;
					}
					if (subtype == "Bar")
					{
						// A Range/Bar pair becomes a Gantt plot with ChartType.Bar.
						result.Type = ChartType.Bar;
						result.PlotChartType = PlotChartType.Gantt;
						result.PlotChartSubType = PlotChartSubtype.Clustered;
					}
					break;
				case "Shape":
					if (subtype == "Pyramid")
					{
						result.Type = ChartType.Bar;
						result.PlotChartType = PlotChartType.Pyramid;
						result.PlotChartSubType = PlotChartSubtype.Stacked;
					}
					if (subtype == "Funnel")
					{
						result.Type = ChartType.Bar;
						result.PlotChartType = PlotChartType.Funnel;
						result.PlotChartSubType = PlotChartSubtype.Stacked;
					}
					// Plain and exploded variants resolve to the same values; the subtype string
					// still reaches GetDefaultSortType unchanged.
					if (subtype == "Pie" || subtype == "ExplodedPie")
					{
						result.Type = ChartType.Bar;
						result.PlotChartType = PlotChartType.Pie;
						result.PlotChartSubType = PlotChartSubtype.Stacked;
					}
					if (subtype == "Doughnut" || subtype == "ExplodedDoughnut")
					{
						result.Type = ChartType.Bar;
						result.PlotChartType = PlotChartType.Pie;
						result.PlotChartSubType = PlotChartSubtype.Stacked;
					}
					break;
				case "Column":
					result.Type = ChartType.Bar;
					result.PlotChartType = PlotChartType.Column;
					result.PlotChartSubType = ParseSubtype(subtype);
					break;
				case "Bar":
					result.Type = ChartType.Bar;
					result.PlotChartType = PlotChartType.Bar;
					result.PlotChartSubType = ParseSubtype(subtype);
					break;
				case "Scatter":
					if (subtype == "Plain" || subtype == "")
					{
						result.Type = ChartType.Scatter;
						result.PlotChartType = PlotChartType.Scatter;
						result.PlotChartSubType = PlotChartSubtype.Clustered;
					}
					if (subtype == "Bubble")
					{
						result.Type = ChartType.Scatter;
						result.PlotChartType = PlotChartType.Bubble;
						result.PlotChartSubType = PlotChartSubtype.Clustered;
					}
					break;
				}
			}
			// Example: "Column"/"Stacked" gives Stacked, which gives Stack grouping, and "Line"
			// gives Clustered, which gives Cluster.
			result.DetailGroupType = GetDetailGroupType(result.PlotChartSubType);
			// Sorting reads the raw subtype regardless of type, so any type paired with "Pyramid"
			// gets Ascending and any type paired with "Funnel" gets Descending.
			result.DefaultSortType = GetDefaultSortType(subtype);
			return result;
		}

		private static SortType GetDefaultSortType(string subtype)
		{
			switch (subtype)
			{
			case "Pyramid":
				return SortType.Ascending;
			case "Funnel":
				return SortType.Descending;
			default:
				return SortType.None;
			}
		}

		/// <summary>
		/// Never returns Clustered; only the fixed cases in GetInfo set that value.
		/// </summary>
		private static PlotChartSubtype ParseSubtype(string subtype)
		{
			switch (subtype)
			{
			case "Stacked":
			case "PercentStacked":
				return PlotChartSubtype.Stacked;
			default:
				return PlotChartSubtype.Plain;
			}
		}

		private static ValueAggregateEncoding.DetailEncoding.GroupType GetDetailGroupType(PlotChartSubtype subtype)
		{
			switch (subtype)
			{
			case PlotChartSubtype.Clustered:
				return ValueAggregateEncoding.DetailEncoding.GroupType.Cluster;
			case PlotChartSubtype.Stacked:
				return ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
			case PlotChartSubtype.Plain:
			default:
				return ValueAggregateEncoding.DetailEncoding.GroupType.None;
			}
		}
	}
}

/*
 * Checks whether an RDL chart's type and subtype pair is one of the supported combinations, and
 * offers small type-group predicates over a Chart. IsValidSubtype looks the subtype up in an
 * allowed-subtype array for each chart family. The Chart extensions either delegate to it or
 * compare Type and Subtype directly.
 */
using System;
using System.Linq;

using GrapeCity.ActiveReports.PageReportModel;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
	internal static class ChartExtensions2
	{
		/// <summary>
		/// Allowed subtype tables, one per chart family. The order inside each array has no effect,
		/// since they are only searched with Contains.
		/// </summary>
		private static readonly ChartSubtype[] validLineSubtypes = new[] { ChartSubtype.Plain, ChartSubtype.Smooth };
		private static readonly ChartSubtype[] validColumnAreaSubtypes = new[] { ChartSubtype.Plain, ChartSubtype.PercentStacked, ChartSubtype.Stacked };
		private static readonly ChartSubtype[] validBarSubtypes = new[] { ChartSubtype.Stacked, ChartSubtype.Plain, ChartSubtype.PercentStacked };
		private static readonly ChartSubtype[] validPieSubtypes = new[] { ChartSubtype.Exploded, ChartSubtype.Plain };
		private static readonly ChartSubtype[] validStockSubTypes = new[] { ChartSubtype.HighLowClose, ChartSubtype.OpenHighLowClose, ChartSubtype.Candlestick };
		private static readonly ChartSubtype[] validScatterSubTypes = new[] { ChartSubtype.SmoothLine, ChartSubtype.Plain, ChartSubtype.Line };

		/// <summary>
		/// Returns whether subtype is allowed for type. For example, Line with Smooth gives true,
		/// Bar with Smooth gives false, and Bubble accepts only Plain.
		/// </summary>
		internal static bool IsValidSubtype(this ChartType type, ChartSubtype subtype)
		{
			switch (type)
			{
				case ChartType.Column:
				case ChartType.Area:
					return validColumnAreaSubtypes.Contains(subtype);

				case ChartType.Line:
					return validLineSubtypes.Contains(subtype);

				case ChartType.Bar:
					return validBarSubtypes.Contains(subtype);

				case ChartType.Pie:
				case ChartType.Doughnut:
					return validPieSubtypes.Contains(subtype);

				case ChartType.Scatter:
					return validScatterSubTypes.Contains(subtype);

				case ChartType.Stock:
					return validStockSubTypes.Contains(subtype);

				case ChartType.Bubble:
				case ChartType.Funnel:
				case ChartType.Pyramid:
				case ChartType.Gantt:
				case ChartType.DotPlot:
					return subtype == ChartSubtype.Plain;

				// Any type not listed above throws instead of returning false, so callers of this
				// method and of HasValidSubtype must only pass the types listed here.
				default:
					throw new Exception(string.Format("Chart type '{0}'cannot be converted to DV chart", type));
			}
		}

		internal static bool HasValidSubtype(this Chart chart) { return chart.Type.IsValidSubtype(chart.Subtype); }
		internal static bool IsPieOrDoughnut(this Chart chart) { return chart.Type == ChartType.Pie || chart.Type == ChartType.Doughnut; }
		/// <summary>
		/// Returns true for Pie and Doughnut as well as for Pyramid and Funnel, because it builds
		/// on IsPieOrDoughnut.
		/// </summary>
		internal static bool IsFunnelOrPyramid(this Chart chart) { return chart.IsPieOrDoughnut() || chart.Type == ChartType.Pyramid || chart.Type == ChartType.Funnel; }
		internal static bool IsBarOrGantt(this Chart chart) { return chart.Type == ChartType.Bar || chart.Type == ChartType.Gantt; }
		/// <summary>
		/// True for every type that IsFunnelOrPyramid accepts, and for any other type whose subtype
		/// is PercentStacked, such as a Column chart with the PercentStacked subtype.
		/// </summary>
		internal static bool IsPercentStackedOrFunnel(this Chart chart) { return chart.IsFunnelOrPyramid() || chart.Subtype == ChartSubtype.PercentStacked; }
	}
}

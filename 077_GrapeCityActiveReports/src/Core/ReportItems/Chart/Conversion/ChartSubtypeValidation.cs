/*
 * Extension helpers that decide which classic chart subtypes can be carried over for each chart
 * type, and that group chart types into families. IsValidSubtype holds the rules as per-type
 * whitelists, and the Chart overloads read Type and Subtype from the item and combine these
 * checks.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	using PageReportModel;
	using System.Linq;

	internal static class ChartSubtypeValidation
	{
		static readonly ChartSubtype[] validLineSubtypes = new[]
		{
			ChartSubtype.Plain,
			ChartSubtype.Smooth,
		};

		static readonly ChartSubtype[] validColumnAreaSubtypes = new[]
		{
			ChartSubtype.Plain,
			ChartSubtype.PercentStacked,
			ChartSubtype.Stacked
		};

		static readonly ChartSubtype[] validBarSubtypes = new[]
		{
			ChartSubtype.Stacked,
			ChartSubtype.Plain,
			ChartSubtype.PercentStacked
		};

		static readonly ChartSubtype[] validPieSubtypes = new[]
		{
			ChartSubtype.Exploded,
			ChartSubtype.Plain,
		};

		static readonly ChartSubtype[] validStockSubTypes = new[]
		{
			ChartSubtype.HighLowClose,
			ChartSubtype.OpenHighLowClose,
			ChartSubtype.Candlestick,
		};

		static readonly ChartSubtype[] validScatterSubTypes = new[]
		{
			ChartSubtype.SmoothLine,
			ChartSubtype.Plain,
			ChartSubtype.Line,
		};

		/// <summary>
		/// Looks the subtype up in the whitelist for the type: Pie with Exploded gives true and
		/// Line with Stacked gives false. The five plain-only types accept just Plain, and any type
		/// not listed throws.
		/// </summary>
		internal static bool IsValidSubtype(this ChartType chartType, ChartSubtype subtype)
		{
			switch (chartType)
			{
				case ChartType.Column: case ChartType.Area:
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
				default:
					throw new System.Exception(string.Format("Chart type '{0}'cannot be converted to DV chart", chartType));
			}
		}

		internal static bool HasValidSubtype(this Chart chart)
		{
			return chart.Type.IsValidSubtype(chart.Subtype);
		}

		internal static bool IsPieOrDoughnut(this Chart chart)
		{
			return chart.Type == ChartType.Pie || chart.Type == ChartType.Doughnut;
		}

		/// <summary>
		/// Funnel and Pyramid count as pie family along with Pie and Doughnut, though
		/// IsValidSubtype lets them use only Plain.
		/// </summary>
		internal static bool IsPieFamily(this Chart chart)
		{
			return chart.IsPieOrDoughnut() || chart.Type == ChartType.Pyramid || chart.Type == ChartType.Funnel;
		}

		internal static bool IsBarOrGantt(this Chart chart)
		{
			return chart.Type == ChartType.Bar || chart.Type == ChartType.Gantt;
		}

		/// <summary>
		/// True for any pie-family chart whatever its subtype, and otherwise when either the
		/// chart's own subtype or the given one is PercentStacked.
		/// </summary>
		internal static bool AllowsPercentStacked(this Chart chart, ChartSubtype subtype)
		{
			return chart.IsPieFamily() || chart.Subtype == ChartSubtype.PercentStacked || subtype == ChartSubtype.PercentStacked;
		}
	}
}

/*
 * String constants for chart subtype names; most of them match their field names exactly.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ChartSubtypeNames
	{
		public const string Stacked = "Stacked";
		public const string PercentStacked = "PercentStacked";
		public const string Plain = "Plain";
		public const string EmptyPlain = "";
		public const string Smooth = "Smooth";
		public const string Pie = "Pie";
		public const string ExplodedPie = "ExplodedPie";
		public const string Doughnut = "Doughnut";
		public const string ExplodedDoughnut = "ExplodedDoughnut";
		public const string Funnel = "Funnel";
		public const string Pyramid = "Pyramid";
		public const string Bubble = "Bubble";
		public const string Candlestick = "Candlestick";
		public const string Stock = "Stock";
		/// <summary>
		/// Bar and Column hold the same text as the series kind constants of the same names, so a
		/// string on its own does not tell a subtype from a kind.
		/// </summary>
		public const string Bar = "Bar";
		public const string Column = "Column";
		public const string BoxPlot = "BoxPlot";
		public const string ErrorBar = "ErrorBar";
		public const string Radar = "Radar";
		public const string Map = "Map";
		public const string TreeMap = "TreeMap";
		/// <summary>
		/// The value spells Sunburst with a lower-case b, unlike the field name, so an ordinal
		/// comparison against the field's name would not match.
		/// </summary>
		public const string SunBurst = "Sunburst";
	}
}

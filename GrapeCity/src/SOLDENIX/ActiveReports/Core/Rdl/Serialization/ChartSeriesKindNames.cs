/*
 * String constants for chart series kinds, each equal to its field name; because they are const,
 * their values are copied into callers at compile time.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class ChartSeriesKindNames
	{
		public const string Column = "Column";
		public const string Bar = "Bar";
		public const string Line = "Line";
		public const string Shape = "Shape";
		public const string Scatter = "Scatter";
		public const string Area = "Area";
		public const string Range = "Range";
		public const string Polar = "Polar";
	}
}

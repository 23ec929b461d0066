/*
 * Units of measure: percentage or an absolute length unit; Percentage is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapUnit
	{
		Percentage,
		Inch,
		Point,
		Centimeter,
		Millimeter,
		Pica
	}
}

/*
 * Arrangement of map legend items; AutoTable is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLegendLayout
	{
		AutoTable,
		Column,
		Row,
		WideTable,
		TallTable,
	}
}

/*
 * How a map view center is given: percents or coordinates.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapViewCenterUnits
	{
		Percents,
		Coordinates
	}
}

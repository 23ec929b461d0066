/*
 * Coordinate system of map data, planar or geographic; Planar is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapCoordinateSystem
	{
		Planar,
		Geographic
	}
}

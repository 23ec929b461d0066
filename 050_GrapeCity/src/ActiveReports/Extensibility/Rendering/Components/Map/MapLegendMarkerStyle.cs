/*
 * Marker shapes for map legend items; Image selects a picture instead of a shape.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLegendMarkerStyle
	{
		None,
		Circle,
		Line,
		Rectangle,
		Square,
		Diamond,
		Triangle,
		Trapezoid,
		Star,
		Pentagon,
		PushPin,
		Image
	}
}

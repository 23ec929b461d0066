/*
 * Built-in map marker shapes, or Image for a picture marker; None is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapMarkerStyle
	{
		None,
		Rectangle,
		Circle,
		Diamond,
		Triangle,
		Trapezoid,
		Star,
		Wedge,
		Pentagon,
		PushPin,
		Image
	}
}

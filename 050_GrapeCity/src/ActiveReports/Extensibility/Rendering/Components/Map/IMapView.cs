/*
 * Map view center and zoom; CenterUnits tells whether the center is in percents or coordinates.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapView
	{
		double CenterX { get; }
		double CenterY { get; }
		double Zoom { get; }
		MapViewCenterUnits CenterUnits { get; }
	}
}

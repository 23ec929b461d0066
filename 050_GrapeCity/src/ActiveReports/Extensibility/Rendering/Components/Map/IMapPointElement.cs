/*
 * Point element on a map, drawn with a marker.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapPointElement : IMapSpatialElement
	{
		IMapMarker Marker { get; }
	}
}

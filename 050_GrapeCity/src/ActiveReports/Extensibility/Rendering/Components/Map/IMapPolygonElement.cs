/*
 * Polygon element on a map: center-point offset, label text with placement and visibility, a
 * marker, scale factor, style and tooltip.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapPolygonElement : IMapSpatialElement
	{
		double CenterPointOffsetX { get; }
		double CenterPointOffsetY { get; }
		string Label { get; }
		MapPolygonLabelPlacement LabelPlacement { get; }
		MapPolygonLabelVisibility LabelVisibility { get; }
		IMapMarker Marker { get; }
		double ScaleFactor { get; }
		IStyle Style { get; }
		string Tooltip { get; }
	}
}

/*
 * Map viewport settings: coordinate system and projection, meridian and parallel grid lines,
 * limits, the view, content margin, projection center, zoom range, simplification resolution, and
 * whether the grid is drawn under the content.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapViewport : IMapSubItem
	{
		MapCoordinateSystem MapCoordinateSystem { get; }
		MapProjection MapProjection { get; }
		IMapGridLines MapMeridians { get; }
		IMapGridLines MapParallels { get; }
		IMapLimits MapLimits { get; }
		IMapView MapView { get; }
		PageReportModel.Length ContentMargin { get; }
		double ProjectionCenterX { get; }
		double ProjectionCenterY { get; }
		double MaximumZoom { get; }
		double MinimumZoom { get; }
		double SimplificationResolution { get; }
		bool GridUnderContent { get; }
		/// <summary>
		/// The only settable member of this interface, so callers can change the scale factor.
		/// </summary>
		double ScaleFactor { get; set; }
	}
}

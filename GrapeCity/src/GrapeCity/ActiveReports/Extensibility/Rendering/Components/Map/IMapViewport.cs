using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Planar treats coordinates as flat X and Y values. Geographic treats them as longitude and
    /// latitude, and MapProjection applies to it. Planar is the zero value and the default.
    /// </summary>
    public enum MapCoordinateSystem
    {
        Planar,
        Geographic
    }

    /// <summary>
    /// Projection applied to geographic coordinates. Equirectangular is the zero value and the
    /// default. ProjectionCenterX and ProjectionCenterY are documented as used only by some
    /// projections. Values follow declaration order, so keep it.
    /// </summary>
    public enum MapProjection
    {
        Equirectangular,
        Mercator,
        Robinson,
        Fahey,
        Eckert1,
        Eckert3,
        HammerAitoff,
        Wagner3,
        Bonne
    }

    /// <summary>
    /// Represents properties for Map Viewport.
    /// </summary>
    public interface IMapViewport : IMapSubItem
    {
        /// <summary>
        /// Gets common Cordinate system.
        /// </summary>
        MapCoordinateSystem MapCoordinateSystem { get; }

        /// <summary>
        /// Gets projection for the map.
        /// </summary>
        MapProjection MapProjection { get; }

        /// <summary>
        /// Gets gridlines properties for vertical lines on the viewport.
        /// </summary>
        IMapGridLines MapMeridians { get; }

        /// <summary>
        /// Gets gridlines properties for horizontal lines on the viewport.
        /// </summary>
        IMapGridLines MapParallels { get; }

        /// <summary>
        /// Gets extreme X and Y coordinates for the map. If not set, the map fits the whole Earth.
        /// </summary>
        IMapLimits MapLimits { get; }

        /// <summary>
        /// Gets properties of display view.
        /// </summary>
        IMapView MapView { get; }

        /// <summary>
        /// Gets content margin.
        /// </summary>
        Length ContentMargin { get; }

        /// <summary>
        /// Gets X value used as the center of the map, for certain projections.
        /// </summary>
        double ProjectionCenterX { get; }

        /// <summary>
        /// Gets Y value used as the center of the map, for certain projections.
        /// </summary>
        double ProjectionCenterY { get; }

        /// <summary>
        /// Gets maximum allowable zoom, for interactive webmap rendering.
        /// </summary>
        double MaximumZoom { get; }

        /// <summary>
        /// Gets minimum allowable zoom, for interactive webmap rendering.
        /// </summary>
        double MinimumZoom { get; }

        /// <summary>
        /// Gets a simplification resolution for polylines and polygons drawn on map.
        /// </summary>
        double SimplificationResolution { get; }

        /// <summary>
        /// True if gridlines are underneath all other map content.
        /// </summary>
        bool GridUnderContent { get; }

        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        double ScaleFactor { get; set; }
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Units for CenterX and CenterY. With Percents, 50 and 50 center the view. Coordinates uses
    /// map coordinates. Percents is the zero value.
    /// </summary>
    public enum MapViewCenterUnits
    {
        Percents,
        Coordinates
    }

    /// <summary>
    /// Represents a view of the Map.
    /// </summary>
    public interface IMapView
    {
        /// <summary>
        /// Gets a X for the center of display area.
        /// </summary>
        double CenterX { get; }

        /// <summary>
        /// Gets a Y for the center of display area.
        /// </summary>
        double CenterY { get; }

        /// <summary>
        /// Gets a distance from the map to the viewpoint.
        /// </summary>
        double Zoom { get; }

        /// <summary>
        /// Determines how the center-point coordinates are specified, in CenterX and CenterY.
        /// </summary>
        MapViewCenterUnits CenterUnits { get; }
    }
}

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Label anchor inside a polygon. MiddleCenter is the zero value, so an unset field centers the
    /// label.
    /// </summary>
    public enum MapPolygonLabelPlacement
    {
        MiddleCenter,
        MiddleLeft,
        MiddleRight,
        TopCenter,
        TopLeft,
        TopRight,
        BottomCenter,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// Auto is the zero value. Visible and Hidden force the label on or off.
    /// </summary>
    public enum MapPolygonLabelVisibility
    {
        Auto,
        Visible,
        Hidden
    }

    /// <summary>
    /// Represents a Map Polygon Element.
    /// </summary>
    public interface IMapPolygonElement : IMapSpatialElement
    {
        /// <summary>
        /// Gets the X of the center point.
        /// </summary>
        double CenterPointOffsetX { get; }

        /// <summary>
        /// Gets the Y of the center point.
        /// </summary>
        double CenterPointOffsetY { get; }

        /// <summary>
        /// Gets label text.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Gets label placement.
        /// </summary>
        MapPolygonLabelPlacement LabelPlacement { get; }

        /// <summary>
        /// Gets label visibility.
        /// </summary>
        MapPolygonLabelVisibility LabelVisibility { get; }

        /// <summary>
        /// Gets marker.
        /// </summary>
        IMapMarker Marker { get; }

        /// <summary>
        /// Gets overall scale factor for this map element.
        /// </summary>
        double ScaleFactor { get; }

        /// <summary>
        /// Gets style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets tooltip text.
        /// </summary>
        string Tooltip { get; }
    }
}

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Label position relative to a point marker. Bottom, not Center, is the zero value and the
    /// default.
    /// </summary>
    public enum MapMarkerLabelPlacement
    {
        Bottom,
        Top,
        Left,
        Right,
        Center
    }

    /// <summary>
    /// Shape of a map marker. This set differs from MapLegendMarkerStyle: it has Wedge but no Line
    /// or Square. Converting between the two enums by number gives wrong shapes, so map them by
    /// name.
    /// </summary>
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
        /// <summary>
        /// Draws IMapMarker.MarkerImage in place of a shape.
        /// </summary>
        Image
    }

    /// <summary>
    /// Represents a style of the element rendering at MAP.
    /// </summary>
    public interface IMapMarker
    {
        /// <summary>
        /// Gets name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets label text.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Gets label placement.
        /// </summary>
        MapMarkerLabelPlacement LabelPlacement { get; }

        /// <summary>
        /// Gets style of the marker.
        /// </summary>
        MapMarkerStyle MarkerStyle { get; }

        /// <summary>
        /// Gets marker image.
        /// </summary>
        IMapMarkerImage MarkerImage { get; }

        /// <summary>
        /// Gets offset by X for the center of the element.
        /// </summary>
        double OffsetX { get; }

        /// <summary>
        /// Gets offset by Y for the center of the element.
        /// </summary>
        double OffsetY { get; }

        /// <summary>
        /// Gets marker size.
        /// </summary>
        Length Size { get; }

        /// <summary>
        /// Gets marker style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets tooltip text.
        /// </summary>
        string Tooltip { get; }

        /// <summary>
        /// Gets action.
        /// </summary>
        IAction Action { get; }

        /// <summary>
        /// Gets a value indicating whether it is Hidden.
        /// </summary>
        bool Hidden { get; }
    }
}

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Marker drawn beside a legend item label. Image is the only member that refers to
    /// IMapLegendItem.MarkerImage. None is the zero value, so an unset item shows no marker.
    /// </summary>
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
        /// <summary>
        /// Uses IMapLegendItem.MarkerImage in place of a drawn shape.
        /// </summary>
        Image
    }

    /// <summary>
    /// Represents properties for Map Legend item.
    /// </summary>
    public interface IMapLegendItem
    {
        /// <summary>
        /// Gets a size for marker.
        /// </summary>
        Length Size { get; }

        /// <summary>
        /// Gets a marker style.
        /// </summary>
        MapLegendMarkerStyle MarkerStyle { get; }

        /// <summary>
        /// Gets a marker image.
        /// </summary>
        IMapMarkerImage MarkerImage { get; }

        /// <summary>
        /// Gets a style.
        /// </summary>
        IStyle Style { get; }

        /// <summary>
        /// Gets a label.
        /// </summary>
        string Label { get; }
    }
}

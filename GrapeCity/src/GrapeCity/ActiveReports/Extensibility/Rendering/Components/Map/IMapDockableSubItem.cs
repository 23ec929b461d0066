using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Dock position shared by titles, legends, color scales and distance scales. Values follow
    /// declaration order from zero, so TopCenter is the default. Reordering or inserting members
    /// changes any value stored as a number.
    /// </summary>
    public enum MapPosition
    {
        TopCenter,
        TopLeft,
        TopRight,
        LeftTop,
        LeftCenter,
        LeftBottom,
        RightTop,
        RightCenter,
        RightBottom,
        BottomRight,
        BottomCenter,
        BottomLeft
    }

    /// <summary>
    /// Provide support for subitems that have position. Like: MapTitle, MapLegend, MapColorScale and MapDistanceScale.
    /// </summary>
    public interface IMapDockableSubItem : IMapSubItem
    {
        /// <summary>
        /// Tool tip for MapColorScale.
        /// </summary>
        string ToolTip { get; }

        /// <summary>
        /// Gets action.
        /// </summary>
        IAction Action { get; }

        /// <summary>
        /// Gets a value indicating whether it is hidden.
        /// </summary>
        bool Hidden { get; }

        /// <summary>
        /// True if scale is dock outside viewport.
        /// </summary>
        bool DockOutsideViewport { get; }

        /// <summary>
        /// Gets position.
        /// </summary>
        MapPosition Position { get; }
    }
}

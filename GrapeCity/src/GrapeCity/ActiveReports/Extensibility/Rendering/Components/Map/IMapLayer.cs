namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Chooses how a layer is shown. MinZoom and MaxZoom on IMapLayer give the zoom range that
    /// ZoomBased refers to. Visible is the zero value and the default.
    /// </summary>
    public enum MapVisibilityMode
    {
        Visible,
        Hidden,
        ZoomBased
    }

    /// <summary>
    /// Represents properties for MapLayer.
    /// </summary>
    public interface IMapLayer
    {
        /// <summary>
        /// Gets layer name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets minimum zoom to show layer.
        /// </summary>
        double MinZoom { get; }

        /// <summary>
        /// Gets maximum zoom to show layer.
        /// </summary>
        double MaxZoom { get; }

        /// <summary>
        /// Gets transparency value for layers in percentages.
        /// </summary>
        double Transparency { get; }

        /// <summary>
        /// Gets visibility mode.
        /// </summary>
        MapVisibilityMode VisibilityMode { get; }
    }
}

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity
{
    /// <summary>
    /// The shape of a hotspot within an image map.
    /// </summary>
    public enum ImageMapShape
    {
        /// <summary>
        /// Represents the polygon mage map shape.
        /// </summary>
        Polygon = 1,

        /// <summary>
        /// Represents the rectangle image map shape.
        /// </summary>
        Rectangle = 2
    }
}

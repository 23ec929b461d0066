namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    /// <summary>
    /// Provides types of resources to process in SVG
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// Page content
        /// </summary>
        Page,

        /// <summary>
        /// Document structure
        /// </summary>
        DocumentMap
    }
}

namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

    /// <summary>
    /// Provides links for items
    /// </summary>
    public interface ILinkProvider
    {
        /// <summary>
        /// Gets bookmark link
        /// </summary>
        /// <param name="id">Bookmark unique id</param>
        /// <param name="pageNumber">Page number where bookmark is defined</param>
        /// <returns>A string value</returns>
        string BookmarkLink(string id, int pageNumber);

        /// <summary>
        /// Gets bookmark target link
        /// </summary>
        /// <param name="targetName">Bookmark id</param>
        /// <returns>A string value</returns>
        string BookmarkLinkTarget(string targetName);

        /// <summary>
        /// Gets hyperlink
        /// </summary>
        /// <param name="link">A link name</param>
        /// <returns>A string value</returns>
        string Hyperlink(string link);

        /// <summary>
        /// Gets drillthrough link
        /// </summary>
        /// <param name="reportName">Target report name</param>
        /// <param name="parameters">Drillthrough parameters</param>
        /// <returns>A string</returns>
        string DrillthroughLink(string reportName, DrillthroughParameter[] parameters);

        /// <summary>
        /// Gets VisibilityToggle link
        /// </summary>
        /// <param name="toggleUrl">Toggle .Url component</param>
        /// <returns>A string</returns>
        string VisibilityToggleLink(string toggleUrl);

        /// <summary>
        /// Gets SortingToggle link
        /// </summary>
        /// <param name="sortUrl">Sorting .Url component</param>
        /// <returns>A string</returns>
        string SortingToggleLink(string sortUrl);
    }
}

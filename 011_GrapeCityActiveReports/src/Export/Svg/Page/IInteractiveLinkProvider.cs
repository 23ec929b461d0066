namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    /// <summary>
    /// Provides links for actions
    /// </summary>
    public interface IInteractiveLinkProvider
    {
        /// <summary>
        /// Gets interactive link for action containing interactive features
        /// </summary>
        /// <param name="actionKeys">An array of action keys</param>
        /// <returns>Link</returns>
        string GetInteractiveLink(string[] actionKeys);
    }
}

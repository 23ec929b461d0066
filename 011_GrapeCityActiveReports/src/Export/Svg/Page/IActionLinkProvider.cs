namespace GrapeCity.ActiveReports.Export.Svg.Page
{
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

    /// <summary>
    /// Link provider extension for actions
    /// </summary>
    public interface IActionLinkProvider
    {
        /// <summary>
        /// Gets link for action
        /// </summary>
        /// <param name="action">An action object</param>
        /// <returns>Link</returns>
        string GetActionLink(ActionBase action);
    }
}

using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Is implementd by applications that export hyperlinks to slicers. 
    /// </summary>
    [Obsolete("Implement IActionLinkProvider instead")]
    public interface ISlicerLinkProvider
    {
        /// <summary>
        /// Returns a link that navigates to the hyperlink action's target.
        /// </summary>
        /// <param name="action">Action that contains info about the target item.</param>
        /// <returns>The link for the navigation action. It must be a valid URL that navigates to the action's target.</returns>
        string GetSlicerLink(IAction action);
    }
}

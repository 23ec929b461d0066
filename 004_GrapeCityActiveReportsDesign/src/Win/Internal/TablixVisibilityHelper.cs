using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents a class to manage visibilities in <see cref="TablixMember" />s.
    /// </summary>
    internal static class TablixVisibilityHelper
    {
        /// <summary>
        /// Represents a method to set a group as toggled.
        /// </summary>
        internal static void SetToggleAction(ToggleSettings toggleSettings, TablixMember? targetGroup, bool isHierarchicalMode = true)
        {
            // Without a previous group name there is nothing to toggle against, so the visibility
            // of the target group stays as it is.
            if (toggleSettings.IsEmpty() || targetGroup is null)
            {
                return;
            }

            // The group starts hidden and is shown by clicking the previous group's item. The
            // isHierarchicalMode parameter has no effect here.
            targetGroup.Visibility = new()
            {
                Hidden = bool.TrueString,
                ToggleItem = toggleSettings.PreviousGroupName
            };
        }
    }
}

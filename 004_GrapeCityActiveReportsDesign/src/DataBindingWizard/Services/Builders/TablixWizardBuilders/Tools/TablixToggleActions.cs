/*
 * Makes a tablix group start hidden, with the previous group's name as its toggle item, so that
 * expanding the previous group shows it. ToggleSettings holds that name, and a blank name means no
 * toggling.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools
{
    internal static class TablixToggleActions 
    {
        internal static void SetToggleAction(ToggleSettings toggleSettings, TablixMember targetGroup, bool isHierarchicalMode = true)
        {
            // A default-constructed ToggleSettings has a null name and counts as empty, so the
            // group stays visible.
            if (toggleSettings.IsEmpty() || targetGroup == null)
            {
                return;
            }

            // Hidden is an RDL expression string, so bool.TrueString ("True") is assigned rather
            // than a bool.
            targetGroup.Visibility = new Visibility 
            {
                Hidden = bool.TrueString,
                ToggleItem = toggleSettings.PreviousGroupName
            };
        }
    }

    internal struct ToggleSettings
    {
        public ToggleSettings(bool isPreviousGroupExpandCollapse, string previousGroupName)
        {
            IsPreviousGroupExpandCollapse = isPreviousGroupExpandCollapse;
            PreviousGroupName = previousGroupName;
        }

        internal bool IsPreviousGroupExpandCollapse { get; }

        internal string PreviousGroupName { get; }

        /// <summary>
        /// Only the name is checked; the expand/collapse flag does not make the settings non-empty.
        /// </summary>
        internal bool IsEmpty() => string.IsNullOrWhiteSpace(PreviousGroupName);
    }
}

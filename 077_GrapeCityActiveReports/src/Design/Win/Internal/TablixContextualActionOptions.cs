/*
 * Makes a tablix member start hidden, toggled by the previous group's name, using a small struct
 * that carries that name.
 */
using GrapeCity.ActiveReports.Rdl.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class VisibilityToggler
    {
        /// <summary>
        /// An empty name or null cell leaves Visibility untouched. IsPreviousGroupExpandCollapse is
        /// not consulted, and the member is always set hidden.
        /// </summary>
        static internal void SetToggleAction(PreviousGroupInfo optionsValue, PageReportModel.TablixMember cell, bool hideCell = true)
        {
            if (optionsValue.IsEmpty() || cell is null)
                return;

            cell.Visibility = new PageReportModel.Visibility()
            {
                Hidden = bool.TrueString,
                ToggleItem = optionsValue.PreviousGroupName
            };
        }
    }

    internal struct PreviousGroupInfo
    {
        public PreviousGroupInfo(bool isExpandCollapseContext, string previousGroupName)
        {
            IsPreviousGroupExpandCollapse = isExpandCollapseContext;
            PreviousGroupName = previousGroupName;
        }

        internal bool IsPreviousGroupExpandCollapse { get; }
        internal string PreviousGroupName { get; }

        /// <summary>
        /// A default struct has a null name and so counts as empty.
        /// </summary>
        internal bool IsEmpty() => string.IsNullOrWhiteSpace(PreviousGroupName);
    }
}

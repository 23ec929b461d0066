/*
 * Hides rows of a generated table behind a toggle item, so they can be expanded and collapsed from
 * a group header textbox. For detail rows, the code searches the wizard groupings for the last
 * group that has both a header and expand/collapse turned on. It takes the first report item of
 * that group's first header cell as the toggle and hides the first detail row behind it. For table
 * groups, the same hidden-with-toggle visibility is set on a whole group. Both paths use one
 * visibility factory, and both skip the change when the toggle is off or has no name.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Core
{
    internal static class TableToggleActions
    {

        /// <summary>
        /// Scans the wizard groupings from last to first and returns the index of the innermost
        /// group that has both expand/collapse and a group header, or -1 when none qualifies; e.g.
        /// groupings [A (header, toggle), B (no header, toggle)] give 0.
        /// </summary>
        private static int GetLastExpandableGroupIndex(TableWizardModel tableWizardSettings)
        {
            for (var groupIndex = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count() - 1;
                 groupIndex >= 0;
                 groupIndex--)
            {
                var groupingSettings = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(groupIndex);
                if (groupingSettings.ExpandCollapseGroup && groupingSettings.IncludeGroupHeader)
                {
                    return groupIndex;
                }
            }
            return -1;
        }


        public static void AddExpandCollapseToDetails(TableWizardModel tableWizardSettings, Table table,
            Details details)
        {
            var lastExpandableGroupIndex = GetLastExpandableGroupIndex(tableWizardSettings);
            if (lastExpandableGroupIndex == -1 || !table.TableGroups.Any())
                return;

            HeaderFooter headerFooter = null;
            // The index found in the wizard groupings is reused on the generated table groups, so
            // both sequences must be in the same order and of at least the same length.
            var lastExtendableGroup = table.TableGroups.ElementAt(lastExpandableGroupIndex);
            if (lastExtendableGroup.Header != null)
            {
                headerFooter = lastExtendableGroup.Header;
            }
            // An empty name (no header, row, cell or item) means the details get no toggle.
            var elementForToogle = GetToogleElementName(headerFooter);
            if (!string.IsNullOrWhiteSpace(elementForToogle))
            {
                var toggleSettings = new ToggleSettings(true, elementForToogle);
                AddExpandCollapseActionsToDetails(details, toggleSettings);
            }
        }


        /// <summary>
        /// Returns the name of the first report item in the first cell of the first row, or an
        /// empty string when any of those levels is missing.
        /// </summary>
        private static string GetToogleElementName(HeaderFooter headerFooter)
        {
            if (headerFooter == null || headerFooter.TableRows?.Count <= 0
                                     || headerFooter.TableRows[0].TableCells.Count <= 0
                                     || headerFooter.TableRows[0].TableCells[0].ReportItems.Count <= 0)
            {
                return string.Empty;
            }

            return headerFooter.TableRows[0].TableCells[0].ReportItems[0].Name;
        }


        private static void AddExpandCollapseActionsToDetails(
            Details tableDetails,
            ToggleSettings toggleSettings)
        {
            if (tableDetails.TableRows.Count <= 0)
                return;

            // Only the first detail row gets the visibility; any further detail rows keep theirs.
            SetToogleActionToRowByGroup(tableDetails.TableRows[0], toggleSettings);
        }


        private static Visibility CreateVisibility(ToggleSettings toggleSettings)
        {
            // Hidden is the lowercase string "true", so the row or group starts collapsed and the
            // named item toggles it.
            return new Visibility
            {
                Hidden = bool.TrueString.ToLowerInvariant(),
                ToggleItem = toggleSettings.PreviousGroupName
            };
        }

        private static void SetToogleActionToRowByGroup(
            TableRow tableRow,
            ToggleSettings toggleSettings)
        {
            if (tableRow == null || !toggleSettings.IsPreviousGroupExpandCollapse ||
                string.IsNullOrWhiteSpace(toggleSettings.PreviousGroupName)) return;

            tableRow.Visibility = CreateVisibility(toggleSettings);
        }

        /// <summary>
        /// Called for each group after the first; leaves the group's visibility unchanged when the
        /// previous group has no toggle or no named header item.
        /// </summary>
        public static void SetToggleActionToTableGroup(
            TableGroup tableGroup,
            ToggleSettings toggleSettings)
        {
            if (tableGroup == null || !toggleSettings.IsPreviousGroupExpandCollapse ||
                string.IsNullOrWhiteSpace(toggleSettings.PreviousGroupName)) return;

            tableGroup.Visibility = CreateVisibility(toggleSettings);
        }

    }
}

/*
 * Builds the expand/collapse wiring for a table produced from wizard grouping settings, so that
 * detail rows or a group start hidden and are shown by clicking a report item in a group header.
 * AddExpandCollapseToDetails finds the last grouping that both collapses and has a header, takes
 * the name of the first report item in that group's header, and hands it to the detail row's
 * visibility. TableGroupBuilder calls SetToggleActionToTableGroup the same way for each group
 * after the first. CreateVisibility, shared by both paths, always marks the target hidden and
 * names the toggle item.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ExpandCollapseToggler
    {
        /// <summary>
        /// Scans from the end, so with settings [A: collapse+header, B: no header, C:
        /// collapse+header] it returns 2, and with none qualifying it returns -1.
        /// </summary>
        static int GetLastExpandableGroupIndex(TableSettingsModel tableWizardSettings)
        {
            for (int index = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count() - 1; index >= 0; --index)
            {
                TableGroupSettings tableGroupingSettings = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(index);
                if (tableGroupingSettings.ExpandCollapseGroup && tableGroupingSettings.IncludeGroupHeader)
                    return index;
            }
            return -1;
        }

        public static void AddExpandCollapseToDetails(TableSettingsModel tableWizardSettings, Table table, Details details)
        {
            int index = GetLastExpandableGroupIndex(tableWizardSettings);
            if (index == -1)
                return;
            if (!((IEnumerable<TableGroup>)table.TableGroups).Any())
                return;
            HeaderFooter headerFooter = null;
            // The index comes from the wizard settings but is applied to table.TableGroups, so the
            // two lists must line up one for one.
            TableGroup tableGroup = ((IEnumerable<TableGroup>)table.TableGroups).ElementAt(index);
            if (tableGroup.Header != null)
                headerFooter = tableGroup.Header;
            // An empty name here, from a missing header or an empty first row, cell or item list,
            // means no toggle is added.
            string toggleElementName = GetToogleElementName(headerFooter);
            if (string.IsNullOrWhiteSpace(toggleElementName))
                return;
            ToggleSettings toggleSettings = new ToggleSettings(true, toggleElementName);
            AddExpandCollapseActionsToDetails(details, toggleSettings);
        }

        private static string GetToogleElementName(HeaderFooter headerFooter)
        {
            // Each check guards the next indexer, so only the first report item of the first cell
            // of the first header row can serve as the toggle.
            if (headerFooter == null || ((GrapeCity.ActiveReports.PageReportModel.ItemCollection<GrapeCity.ActiveReports.PageReportModel.TableRow>)headerFooter.TableRows)?.Count <= 0 || ((GrapeCity.ActiveReports.PageReportModel.ItemCollection<GrapeCity.ActiveReports.PageReportModel.TableCell>)headerFooter.TableRows[0].TableCells).Count <= 0 || headerFooter.TableRows[0].TableCells[0].ReportItems.Count <= 0)
                return string.Empty;
            return headerFooter.TableRows[0].TableCells[0].ReportItems[0].Name;
        }

        private static void AddExpandCollapseActionsToDetails(Details tableDetails, ToggleSettings toggleSettings)
        {
            // Only the first detail row gets the visibility; any further detail rows are left as
            // they are.
            if (((GrapeCity.ActiveReports.PageReportModel.ItemCollection<GrapeCity.ActiveReports.PageReportModel.TableRow>)tableDetails.TableRows).Count <= 0)
                return;
            SetToogleActionToRowByGroup(tableDetails.TableRows[0], toggleSettings);
        }

        private static Visibility CreateVisibility(ToggleSettings toggleSettings)
        {
            // The Hidden expression is the literal "true", so the target starts collapsed and only
            // the named ToggleItem can expand it.
            return new Visibility
            {
                Hidden = (ExpressionInfo)bool.TrueString.ToLowerInvariant(),
                ToggleItem = toggleSettings.PreviousGroupName
            };
        }

        private static void SetToogleActionToRowByGroup(TableRow tableRow, ToggleSettings toggleSettings)
        {
            // Skips the change when the earlier group does not collapse or has no usable name,
            // leaving any existing Visibility untouched.
            if (tableRow == null || !toggleSettings.IsPreviousGroupExpandCollapse || string.IsNullOrWhiteSpace(toggleSettings.PreviousGroupName))
                return;
            tableRow.Visibility = CreateVisibility(toggleSettings);
        }

        public static void SetToggleActionToTableGroup(TableGroup tableGroup, ToggleSettings toggleSettings)
        {
            if (tableGroup == null || !toggleSettings.IsPreviousGroupExpandCollapse || string.IsNullOrWhiteSpace(toggleSettings.PreviousGroupName))
                return;
            tableGroup.Visibility = CreateVisibility(toggleSettings);
        }
    }
}

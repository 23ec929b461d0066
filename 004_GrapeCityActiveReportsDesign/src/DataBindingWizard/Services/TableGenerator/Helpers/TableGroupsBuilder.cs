/*
 * Builds the table groups lazily, one per wizard grouping and in the same order. Each group gets
 * an optional header sized to the column count and an optional footer made from fresh copies of
 * the summary rows. It also gets its group and sort expressions and, for every group after the
 * first, a visibility toggled by the previous group's header item. Two values carry across
 * iterations: the previous grouping's settings, whose expand/collapse flag decides whether the
 * toggle applies, and the name of the last header report item seen. Because the method yields,
 * nothing is built until the caller enumerates it, and each enumeration builds new objects.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TablixWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Helpers
{
    internal static class TableGroupsBuilder
    {

        internal static IEnumerable<TableGroup> CreateTableGroups(TableWizardModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows, TableElementsFactory tableElementsFactory)
        {
            // Seeded with the first grouping only when there are at least two; it is replaced at
            // the end of the first pass in any case. For group 0 the toggle step is skipped, so
            // the seed is never read.
            var previousTableGroupSettings = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count() > 1
                ? tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(0)
                : null;
            string previousTableGroupName = string.Empty;
            for (var group = 0; group < tableWizardSettings.TableGroupingsSettings.TableGroupings.Count(); group++)
            {
                var groupSettings = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(group);
                var groupObject = tableElementsFactory.CreateTableGroup();
                if (groupSettings.IncludeGroupHeader)
                {
                    // With no column settings the header is built for one column; the name
                    // argument joins the source field and the group index, e.g. Region_1 for the
                    // second grouping on Region.
                    groupObject.Header = tableElementsFactory.CreateTableGroupHeader(groupSettings,
                        tableWizardSettings.TableColumnsSettings?.Columns != null
                            ? tableWizardSettings.TableColumnsSettings.Columns.Count()
                            : 1,
                        $"{groupSettings.SourceFieldName}_{group}", table.Name);
                }

                if (groupSettings.IncludeGroupFooter)
                {
                    groupObject.Footer =
                        tableElementsFactory.CreateTableGroupFooter(groupSettings,
                            TableRowCloner.Clone(footerSummaryRows, tableElementsFactory.CreateComponent));
                }

                GroupHelpers.AddGroupingToGroup(groupSettings, groupObject, table.Name, group, groupSettings.StartGroupOnNewPage);
                GroupHelpers.AddSortingToGroup(groupSettings, groupObject);
                // The toggle pairs the previous grouping's expand/collapse flag with the previous
                // header item name. With three groupings where only the first toggles, group 1 is
                // hidden behind group 0's header item and group 2 is left alone.
                if (group > 0 && previousTableGroupSettings != null)
                {
                    var toggleSettings = new ToggleSettings(previousTableGroupSettings.ExpandCollapseGroup, previousTableGroupName);
                    TableToggleActions.SetToggleActionToTableGroup(groupObject, toggleSettings);
                }

                previousTableGroupSettings = groupSettings;
                // When a group has no header item the name is not updated, so the next group is
                // toggled by the last header item seen earlier.
                var reportItem = GetReportItem(groupObject);
                if (reportItem != null)
                {
                    previousTableGroupName = reportItem.Name;
                }

                yield return groupObject;
            }
        }


        /// <summary>
        /// Returns the first report item of the header's first cell, or null when the header or any
        /// level below it is empty.
        /// </summary>
        private static ReportItem GetReportItem(TableGroup tableGroup)
        {
            if (tableGroup.Header == null
                || !tableGroup.Header.TableRows.Any()
                || !tableGroup.Header.TableRows.First().TableCells.Any()
                || !tableGroup.Header.TableRows.First().TableCells.First().ReportItems.Any())
            {
                return null;
            }

            return tableGroup.Header?.TableRows[0]?.TableCells[0]?.ReportItems[0];
        }
    }
}

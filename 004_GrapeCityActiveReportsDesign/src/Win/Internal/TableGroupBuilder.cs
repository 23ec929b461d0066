/*
 * Turns the wizard's grouping settings into table groups, one per setting and in the same order.
 * Each group gets an optional header built by the factory, an optional footer filled with fresh
 * copies of the summary rows, and its grouping and sorting from GroupingSettingsApplier. As the
 * loop runs, it carries the previous group's settings and the name of the first report item in the
 * previous header. It then uses ExpandCollapseToggler so that each later group is hidden and
 * toggled by that item. The result is lazy, so the factory is called only as groups are
 * enumerated.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TableGroupBuilder
    {
        /// <summary>
        /// Returns the first report item of the first cell of the first header row, or null when
        /// the header or any of those levels is missing.
        /// </summary>
        static GrapeCity.ActiveReports.PageReportModel.ReportItem GetReportItem(GrapeCity.ActiveReports.PageReportModel.TableGroup tableGroup)
        {
            if (tableGroup.Header == null || !((GrapeCity.ActiveReports.PageReportModel.HeaderFooter)tableGroup.Header).TableRows.Any() || !((GrapeCity.ActiveReports.PageReportModel.HeaderFooter)tableGroup.Header).TableRows.First().TableCells.Any() || !((GrapeCity.ActiveReports.PageReportModel.ReportComponentContainer)((GrapeCity.ActiveReports.PageReportModel.HeaderFooter)tableGroup.Header).TableRows.First().TableCells.First()).ReportItems.Any())
                return (GrapeCity.ActiveReports.PageReportModel.ReportItem)null;
            return ((HeaderFooter)tableGroup.Header)?.TableRows[0]?.TableCells[0]?.ReportItems[0];
        }

        internal static IEnumerable<TableGroup> CreateTableGroups(TableSettingsModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows, TableElementsFactory tableElementsFactory)
        {
            // The first loop pass sets previousSettings itself, so this starting value only
            // matters as a non-null marker when there is more than one grouping.
            TableGroupSettings previousSettings = (tableWizardSettings.TableGroupingsSettings.TableGroupings.Count<TableGroupSettings>() > 1 ? tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt<TableGroupSettings>(0) : (TableGroupSettings)null);
            var previousName = string.Empty;
            int index = 0;
            for (; index < tableWizardSettings.TableGroupingsSettings.TableGroupings.Count<TableGroupSettings>(); ++index)
            {
                var groupingSettings = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(index);
                TableGroup tableGroup = tableElementsFactory.CreateTableGroup();
                // The header is named from the field and position, e.g. field "Region" at index 0
                // gives "Region_0", and spans the wizard's column count, or 1 when no columns are
                // set.
                if (groupingSettings.IncludeGroupHeader)
                    tableGroup.Header = tableElementsFactory.CreateTableGroupHeader(groupingSettings, tableWizardSettings.TableColumnsSettings?.Columns != null ? tableWizardSettings.TableColumnsSettings.Columns.Count<ColumnSetting>() : 1, groupingSettings.SourceFieldName + "_" + (object)index, ((GrapeCity.ActiveReports.PageReportModel.ReportItem)table).Name);
                if (groupingSettings.IncludeGroupFooter)
                    tableGroup.Footer = tableElementsFactory.CreateTableGroupFooter(groupingSettings, GrapeCity.ActiveReports.Design.Win.Internal.RowCloner.Clone(footerSummaryRows, new Func<Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>(tableElementsFactory.CreateComponent)));
                GroupingSettingsApplier.AddGroupingToGroup(groupingSettings, tableGroup, ((GrapeCity.ActiveReports.PageReportModel.ReportItem)table).Name, index, groupingSettings.StartGroupOnNewPage);
                GroupingSettingsApplier.AddSortingToGroup(groupingSettings, tableGroup);
                // Group 1 is toggled by group 0's header item, group 2 by group 1's, and so on.
                // When the previous group has no header, previousName keeps the older value, or
                // stays empty, and an empty name leaves the group visible.
                if (index > 0 && previousSettings != null)
                {
                    GrapeCity.ActiveReports.Design.Win.Internal.ToggleSettings toggleSettings = new GrapeCity.ActiveReports.Design.Win.Internal.ToggleSettings(previousSettings.ExpandCollapseGroup, previousName);
                    GrapeCity.ActiveReports.Design.Win.Internal.ExpandCollapseToggler.SetToggleActionToTableGroup(tableGroup, toggleSettings);
                }
                previousSettings = groupingSettings;
                GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = GetReportItem(tableGroup);
                if (reportItem != null)
                    previousName = reportItem.Name;
                yield return tableGroup;
            }
        }
    }
}

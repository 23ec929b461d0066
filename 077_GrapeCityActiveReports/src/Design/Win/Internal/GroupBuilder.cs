/*
 * Creates one table group per configured grouping, in the order the groupings are listed, for the
 * rows layout.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class GroupBuilder
    {
        /// <summary>
        /// Lazy: nothing runs until the result is enumerated. Each footer gets its own clone of the
        /// summary rows, so groups never share row objects. The loop index gives the group's name
        /// and orphaned-footer prevention is switched off.
        /// </summary>
        internal static IEnumerable<PageReportModel.TableGroup> Build(TableDataSettings tableWizardSettings, PageReportModel.Table table, IEnumerable<PageReportModel.TableRow> footerSummaryRows)
        { for (int i = 0; i < tableWizardSettings.TableGroupingsSettings.TableGroupings.Count(); i++) { var item = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i); var newGroup = TableLayoutHelper.CreateTableGroup(); if (item.IncludeGroupFooter) { newGroup.Footer = TableLayoutHelper.CreateTableGroupFooter(item, TableRowCloner.Clone(footerSummaryRows)); } GroupingHelper.AddGroupingToGroup(item, newGroup, table.Name, i, item.StartGroupOnNewPage); GroupingHelper.AddSortingToGroup(item, newGroup); newGroup.PreventOrphanedFooter = false; yield return newGroup; } } } }

/*
 * Builds one TableGroup per wizard grouping, lazily and in order, adding header, footer, grouping
 * and sorting to each. The loop carries the previous grouping and its header item's name across
 * iterations, so that group i can be hidden and toggled by group i-1. As an iterator it creates
 * fresh groups on each enumeration, and nothing is built until the result is enumerated.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TableGroupBuilder
	{
		internal static IEnumerable<TableGroup> CreateTableGroups(TableDataSettings tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows)
		{
			int groupCount = tableWizardSettings.TableGroupingsSettings.TableGroupings.Count();
			// Because of the reassignment at the end of each pass, this holds grouping i-1
			// whenever i > 0.
			HeaderFooterGroupSettings previousGrouping = ((groupCount <= 1) ? null : tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(0));
			string previousGroupName = string.Empty;
			for (int i = 0; i < tableWizardSettings.TableGroupingsSettings.TableGroupings.Count(); i++)
			{
				HeaderFooterGroupSettings grouping = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i);
				TableGroup tableGroup = TableLayoutHelper.CreateTableGroup();
				if (grouping.IncludeGroupHeader)
				{
					// The header spans one cell per wizard column, or a single cell when no column
					// settings exist.
					int columnCount = ((tableWizardSettings.TableColumnsSettings?.Columns == null) ? 1 : tableWizardSettings.TableColumnsSettings.Columns.Count());
					// The identifier combines the field name and the loop index, for example
					// "Region_0" for the first grouping on Region.
					tableGroup.Header = TableLayoutHelper.CreateTableGroupHeader(grouping, columnCount, $"{grouping.SourceFieldName}_{i}", table.Name);
				}
				if (grouping.IncludeGroupFooter)
				{
					// Every footer gets its own copy of the summary rows, so groups never share
					// row objects.
					tableGroup.Footer = TableLayoutHelper.CreateTableGroupFooter(grouping, TableRowCloner.Clone(footerSummaryRows));
				}
				GroupingHelper.AddGroupingToGroup(grouping, tableGroup, table.Name, i, grouping.StartGroupOnNewPage);
				GroupingHelper.AddSortingToGroup(grouping, tableGroup);
				// Whether group i gets a toggle depends on the previous grouping's
				// ExpandCollapseGroup flag, not its own.
				if (i > 0 && previousGrouping != null)
				{
					PreviousGroupInfo toggleActionItem = new PreviousGroupInfo(previousGrouping.ExpandCollapseGroup, previousGroupName);
					ExpandCollapseToggler.SetToggleActionToTableGroup(tableGroup, toggleActionItem);
				}
				previousGrouping = grouping;
				// The name changes only when this group has a header item. Take headers A, none,
				// then a third group: the third group is toggled by A.
				ReportItem reportItem = GetReportItem(tableGroup);
				if (reportItem != null)
				{
					previousGroupName = reportItem.Name;
				}
				yield return tableGroup;
			}
		}

		private static ReportItem GetReportItem(TableGroup tableGroup)
		{
			if (tableGroup.Header == null || !tableGroup.Header.TableRows.Any() || !tableGroup.Header.TableRows.First().TableCells.Any() || !tableGroup.Header.TableRows.First().TableCells.First().ReportItems.Any())
			{
				return null;
			}
			return tableGroup.Header?.TableRows[0]?.TableCells[0]?.ReportItems[0];
		}
	}
}

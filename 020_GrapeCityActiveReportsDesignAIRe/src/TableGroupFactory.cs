/*
 * Builds one table group per group definition, in definition order and lazily as the caller
 * enumerates. For each definition it resolves the source field, then creates a header as wide as
 * the body. It gives the footer a fresh clone of the footer summary rows and finally attaches a
 * grouping named by the group's position.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using TableGroup = GrapeCity.ActiveReports.PageReportModel.TableGroup;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class TableGroupFactory
	{
		internal static IEnumerable<TableGroup> CreateTableGroups(TableDefinition tableDefinition, Table table, IEnumerable<TableRow> footerSummaryRows, TableBuilder tableElementsFactory)
		{
			for (int i = 0; i < tableDefinition.TableGroups.Count(); i++)
			{
				var groupSetting = tableDefinition.TableGroups.ElementAt(i);
				var groupSettings = GroupingSettingsFactory.CreateTableGroupingSettings(groupSetting, tableElementsFactory.TableConverterSettings.SourceFields);
				var group = tableElementsFactory.CreateTableGroup();
				// The header width is the body column count, or one column when the body is null.
				group.Header = tableElementsFactory.CreateTableGroupHeader(
					groupSettings,
					tableDefinition?.Body != null ? tableDefinition.Body.Count() : 1,
					$"{groupSettings.SourceFieldName}_{i}",
					table.Name);
				// Cloning per group means no two footers share the same row or cell objects.
				group.Footer = tableElementsFactory.CreateTableGroupFooter(groupSettings, TableRowCloner.Clone(footerSummaryRows, tableElementsFactory.CreateComponent));
				// Page breaks are always off for these groups, since false is passed for the
				// new-page flag.
				GroupingHelper.AddGroupingToGroup(groupSettings, group, table.Name, i, false);
				yield return group;
			}
		}
	}
}

/*
 * Lazily produces one TableGroup per wizard grouping, in grouping order. Each group gets an
 * optional footer made from a private copy of the summary rows, a named grouping expression, and
 * an optional sort. Because this is an iterator, the groups are only created as the caller
 * enumerates, and enumerating again creates new group objects.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core
{
    internal static class TableGroupBuilder
    {
        internal static IEnumerable<TableGroup> Build(TableWizardModel tableWizardSettings, Table table, IEnumerable<TableRow> footerSummaryRows, TableElementsFactory tableElementsFactory)
        {
            // The loop index is passed on to number the group names, so the order of the groupings
            // determines which group gets which name.
            for (var i = 0; i < tableWizardSettings.TableGroupingsSettings.TableGroupings.Count(); i++)
            {
                var tableGroupSettings = tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i);
                var tableGroup = tableElementsFactory.CreateTableGroup();

                if (tableGroupSettings.IncludeGroupFooter)
                {
                    // The same summary rows are handed to every group and to the table footer.
                    // Cloning them here means no row object is placed in more than one group
                    // footer. The clones are built with the factory's component creator.
                    tableGroup.Footer = tableElementsFactory.CreateTableGroupFooter(
                        tableGroupSettings,
                        TableRowCloner.Clone(footerSummaryRows, tableElementsFactory.CreateComponent));
                }

                GroupHelpers.AddGroupingToGroup(tableGroupSettings, tableGroup, table.Name, i, tableGroupSettings.StartGroupOnNewPage);
                GroupHelpers.AddSortingToGroup(tableGroupSettings, tableGroup);

                // Orphaned-footer prevention is turned off for each group, independently of the
                // table-level flags that TableBuilder sets.
                tableGroup.PreventOrphanedFooter = false;
                yield return tableGroup;
            }
        }
    }
}

/*
 * Builds the table's detail section from one combined column list, with the wizard's group columns
 * first, in grouping order, followed by the ordinary data columns. The factory then turns that
 * list into the Details element. Groupings are converted here with MergePolicy.EqualNull, while
 * the header builder uses MergePolicy.None. GroupColumnSettings is a column setting that holds
 * only a merge policy, fixed when it is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Converters;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core
{
    internal static class TableDetailsBuilder
    {
        public static Details? Build(TableWizardModel tableWizardSettings, Report report, Table table, Length initialWidth, TableElementsFactory tableElementsFactory)
        {
            var columns = new List<ColumnSettings>();

            if (tableWizardSettings.TableColumnsSettings?.Columns != null)
            {
                columns.AddRange(tableWizardSettings.TableColumnsSettings.Columns);
            }

            // Walking the groupings from last to first and inserting each one at index 0 keeps
            // them in their original order ahead of the data columns. For example, groupings A and
            // B with column X give B, X, then A, B, X. When there are no groupings the loop starts
            // at -1 and does not run.
            for (var i = (tableWizardSettings.TableGroupingsSettings?.TableGroupings?.Count() ?? 0) - 1; i >= 0; i--)
            {
                columns.Insert(0, (ColumnSettings)
                    TableGroupColumnConverter.Convert(
                        tableWizardSettings.TableGroupingsSettings.TableGroupings.ElementAt(i),
                        MergePolicy.EqualNull));
            }

            // With neither data columns nor groupings there is nothing to lay out, so null is
            // returned and callers must accept a missing Details.
            if (columns.Count <= 0)
            {
                return null;
            }

            return tableElementsFactory.CreateTableDetails(table, columns, report, initialWidth);
        }
    }

    internal sealed class GroupColumnSettings : ColumnSettings
    {
        private MergePolicy _mergePolicy;

        public GroupColumnSettings(MergePolicy mergePolicy)
        {
            _mergePolicy = mergePolicy;
        }

        internal MergePolicy MergePolicy => _mergePolicy;
    }
}

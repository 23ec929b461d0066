/*
 * Builds the details section of a table whose grouping fields appear as leading columns ahead of
 * the data columns. It returns null when there is nothing to lay out.
 */
using PageReportWriter = GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
using System.Linq;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DetailsBuilder
    {
        public static PageReportModel.Details Build(TableDataSettings settings, PageReportModel.Report report, PageReportModel.Table table, PageReportWriter.Length width)
        {
            var tableColumns = new List<GroupingColumnSettings>();
            if (settings.TableColumnsSettings?.Columns != null)
            {
                tableColumns.AddRange(settings.TableColumnsSettings.Columns);
            }
            // Walking the groupings backwards while inserting at index 0 keeps their order. With
            // groupings A, B and columns X, Y the list becomes B, X, Y and then A, B, X, Y.
            // Grouping columns here use MergePolicy.Always.
            for (int i = settings.TableGroupingsSettings.TableGroupings.Count() - 1; i >= 0; i--)
            {
                tableColumns.Insert(0, ColumnConverter.Convert(settings.TableGroupingsSettings.TableGroupings.ElementAt(i), PageReportModel.MergePolicy.Always));
            }
            // Null means no details section, which ReportTableBuilder checks before adding column
            // sorting.
            if (tableColumns.Count <= 0)
            {
                return null;
            }
            return TableLayoutHelper.CreateTableDetails(table, tableColumns, report, width);
        }
    }
}

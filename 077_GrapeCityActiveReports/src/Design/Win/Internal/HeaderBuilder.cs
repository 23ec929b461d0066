/*
 * Builds the table header for the rows layout, putting one column for each grouping before the
 * data columns.
 */
using System.Collections.Generic;
using System.Linq;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class HeaderBuilder
    {
        public static PageReportModel.Header Build(PageReportModel.Table table, TableDataSettings settings, PageReportModel.Report report, PageReportModel.Length width, bool fromRequest = false)
        {
            var tableColumns = new List<GroupingColumnSettings>();
            if (settings.TableColumnsSettings?.Columns != null)
            {
                tableColumns.AddRange(settings.TableColumnsSettings.Columns);
            }
            // Reverse iteration with insertion at index 0 keeps the groupings in their listed
            // order. Unlike DetailsBuilder these columns keep the default MergePolicy.Never.
            for (int i = settings.TableGroupingsSettings.TableGroupings.Count() - 1; i >= 0; i--)
            {
                tableColumns.Insert(0, ColumnConverter.Convert(settings.TableGroupingsSettings.TableGroupings.ElementAt(i)));
            }
            // DataSetName is read from TableFieldsSettings without a null check, so those settings
            // must be present.
            return TableLayoutHelper.CreateTableHeader(table, settings.TableFieldsSettings.DataSetName, tableColumns, report, width, fromRequest);
        }
    }
}

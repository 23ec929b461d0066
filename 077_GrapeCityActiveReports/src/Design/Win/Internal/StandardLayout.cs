/*
 * Layout strategy in which header and details hold only the data columns. Groups come from
 * TableGroupBuilder and summary rows from SummaryRowBuilder, and the details get expand and
 * collapse toggles from ExpandCollapseToggler. It fulfils the same ITableLayout contract as
 * RowsLayout, so ReportTableBuilder can use either.
 */
using System.Linq;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class StandardLayout : ITableLayout
    {
        public PageReportModel.Details CreateDetails(TableDataSettings settings, PageReportModel.Report report, PageReportModel.Table table, PageReportModel.Length width)
        {
            // With no data columns there is nothing for the details, and returning null makes
            // ReportTableBuilder skip column sorting as well.
            if (settings.TableColumnsSettings?.Columns == null || settings.TableColumnsSettings.Columns.Count() <= 0)
            {
                return null;
            }
            PageReportModel.Details details = TableLayoutHelper.CreateTableDetails(table, settings.TableColumnsSettings.Columns, report, width);
            // Toggles are added after the details exist because the toggler works on the finished
            // details object.
            ExpandCollapseToggler.AddExpandCollapseToDetails(settings, table, details);
            return details;
        }
        public IEnumerable<PageReportModel.TableGroup> CreateGroups(TableDataSettings settings, PageReportModel.Table table, IEnumerable<PageReportModel.TableRow> summaryRows)
        {
            return TableGroupBuilder.CreateTableGroups(settings, table, summaryRows);
        }
        public PageReportModel.Header CreateHeader(PageReportModel.Table table, TableDataSettings settings, PageReportModel.Report report, PageReportModel.Length width, bool fromRequest = false)
        {
            // Unlike CreateDetails, this reads the column list without a null check, so column
            // settings must be present when a header is built.
            return TableLayoutHelper.CreateTableHeader(table, settings.TableFieldsSettings.DataSetName, settings.TableColumnsSettings.Columns, report, width, fromRequest);
        }
        public PageReportModel.Footer CreateFooter(IEnumerable<PageReportModel.TableRow> summaryRows)
        {
            return TableLayoutHelper.CreateTableFooter(summaryRows);
        }
        public IEnumerable<PageReportModel.TableRow> CreateSummaryRows(TableDataSettings settings)
        {
            return SummaryRowBuilder.CreateSummaryRows(settings);
        }
    }
}

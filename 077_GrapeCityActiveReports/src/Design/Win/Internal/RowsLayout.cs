/*
 * Layout strategy that treats groupings as leading columns of the table. It hands header, details
 * and groups to HeaderBuilder, DetailsBuilder and GroupBuilder, and summary rows to
 * SummaryRowBuilder2, whose rows carry an empty cell for each grouping column. Only the footer
 * comes straight from TableLayoutHelper.
 */
using System.Collections.Generic;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class RowsLayout : ITableLayout
    {
        public PageReportModel.Details CreateDetails(TableDataSettings settings, PageReportModel.Report report, PageReportModel.Table table, PageReportModel.Length width)
        {
            return DetailsBuilder.Build(settings, report, table, width);
        }
        public IEnumerable<PageReportModel.TableGroup> CreateGroups(TableDataSettings settings, PageReportModel.Table table, IEnumerable<PageReportModel.TableRow> summaryRows)
        {
            return GroupBuilder.Build(settings, table, summaryRows);
        }
        /// <summary>
        /// fromRequest is accepted here but not passed on to HeaderBuilder.
        /// </summary>
        public PageReportModel.Header CreateHeader(PageReportModel.Table table, TableDataSettings settings, PageReportModel.Report report, PageReportModel.Length width, bool fromRequest = false)
        {
            return HeaderBuilder.Build(table, settings, report, width);
        }
        public PageReportModel.Footer CreateFooter(IEnumerable<PageReportModel.TableRow> summaryRows)
        {
            return TableLayoutHelper.CreateTableFooter(summaryRows);
        }
        /// <summary>
        /// These rows are sized for grouping plus data columns, matching the column count built by
        /// HeaderBuilder and DetailsBuilder.
        /// </summary>
        public IEnumerable<PageReportModel.TableRow> CreateSummaryRows(TableDataSettings settings)
        {
            return SummaryRowBuilder2.CreateSummaryRows(settings);
        }
    }
}

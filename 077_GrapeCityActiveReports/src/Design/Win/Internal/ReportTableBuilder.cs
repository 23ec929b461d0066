/*
 * Builds a complete table report item from the table data settings. Build fixes the order of
 * steps. It places the table, creates summary rows once and shares them between the footer and the
 * groups, then adds header, footer, groups, details and style. Sizing runs last because it needs
 * every row and column already present. All section content comes from one layout strategy chosen
 * in the constructor, so the builder itself only orders the steps and sets shared properties.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportTableBuilder : IReportItemBuilder
    {
        private TableDataSettings _model;
        private ITableLayout _layoutCore;
        public ReportTableBuilder(TableDataSettings model)
        {
            _model = model;
            // The layout strategy is chosen once per builder from the grouping settings, and every
            // section below is built through it.
            _layoutCore = !_model.TableGroupingsSettings.IsRowsLayout ? (ITableLayout)new RowsLayout() : new StandardLayout();
        }
        private void AddHeaderAndFooter(IEnumerable<PageReportModel.TableRow> summaryRows, PageReportModel.Report report, PageReportModel.Table table, PageReportModel.Length width, bool fromRequest = false)
        {
            table.Header = _layoutCore.CreateHeader(table, _model, report, width, fromRequest);
            table.Footer = _layoutCore.CreateFooter(summaryRows);
        }
        private void ApplyStyle(PageReportModel.Table table)
        {
            _model.StylesRootNode?.ApplyStyle(table);
        }
        private void AddDetails(PageReportModel.Report report, PageReportModel.Table table, PageReportModel.Length width)
        {
            table.Details = _layoutCore.CreateDetails(_model, report, table, width);
            // Column sorting goes onto the details only when a details section exists and data
            // columns are configured. GetColumnSorts may return null, meaning there is nothing to
            // add.
            if (table.Details == null || _model.TableColumnsSettings?.Columns == null)
                return;
            IEnumerable<(SortingOption, string)> items = _model.TableColumnsSettings.Columns.Select(p => (p.SortingItem, p.SourceFieldName));
            IEnumerable<SortBy> sortBys = SortingFactory.GetColumnSorts(items);
            if (sortBys == null)
                return;
            table.Details.Sorting.AddRange(sortBys);
        }
        private void AddGroups(IEnumerable<PageReportModel.TableRow> summaryRows, PageReportModel.Table table)
        {
            // With no groupings the layout is not asked for groups at all.
            if (_model.TableGroupingsSettings.TableGroupings.Any() == false)
                return;
            IEnumerable<PageReportModel.TableGroup> groups = _layoutCore.CreateGroups(_model, table, summaryRows);
            table.TableGroups.AddRange(groups);
        }
        /// <summary>
        /// Width and height come before the data properties, which do not depend on size.
        /// </summary>
        private void SetProperties(PageReportModel.Report report, PageReportModel.Table table, DesignSize? size, bool useDefaultSize = false)
        {
            SetSize(report, table, size, useDefaultSize);
            SetDataProperties(table);
        }
        private void SetDataProperties(PageReportModel.Table table)
        {
            table.DataSetName = _model.TableFieldsSettings.DataSetName;
            table.DetailDataElementOutput = DataElementOutput.Auto;
            // The header can be null, for example when the layout produced none, so only an
            // existing header is set to repeat on each page.
            if (table.Header != null)
            {
                table.Header.RepeatOnNewPage = true;
            }
            table.PreventOrphanedHeader = true;
            table.PreventOrphanedFooter = true;
        }
        private void SetSize(PageReportModel.Report report, PageReportModel.Table table, DesignSize? size, bool useDefaultSize = false)
        {
            PageReportModel.Length designWidth = size?.Width ?? PageReportModel.Length.Empty;
            // Depends on table.Left, which SetLocation has already set, and on the column count
            // that the header and details builders produced. The table width is that column width
            // times the count, so three columns at 1in give 3in.
            PageReportModel.Length columnWidth = ColumnWidthCalculator.CalculateColumnWidth(report, table.Left, table.TableColumns.Count, designWidth, useDefaultSize);
            table.Width = LengthUnitConverter.ConvertToGlobalUnits(PageReportModel.Length.Multiply(columnWidth, table.TableColumns.Count));
            PageReportModel.Length designHeight = size?.Height ?? PageReportModel.Length.Empty;
            // The rows gathered from header, details, footer and every group's header and footer
            // are the ones that share the computed row height.
            IEnumerable<PageReportModel.TableRow> footerRows = table.Header?.TableRows ?? Enumerable.Empty<PageReportModel.TableRow>();
            footerRows = footerRows.Concat(table.Details?.TableRows ?? Enumerable.Empty<PageReportModel.TableRow>());
            footerRows = footerRows.Concat(table.Footer?.TableRows ?? Enumerable.Empty<PageReportModel.TableRow>());
            footerRows = footerRows.Concat(table.TableGroups.SelectMany(p => { var groupRows = p.Header?.TableRows ?? Enumerable.Empty<PageReportModel.TableRow>(); return groupRows.Concat(p.Footer?.TableRows ?? Enumerable.Empty<PageReportModel.TableRow>()); }));
            var rowsList = footerRows.ToList();
            // The calculator returns the table height and, through rowHeight, the single height
            // that is then applied to every gathered row.
            table.Height = LengthUnitConverter.ConvertToGlobalUnits(TableHeightCalculator.CalculateTableHeight(report, table, _model.ReportType, _model.PageSettings, designHeight, rowsList.Count, out var rowHeight));
            foreach (PageReportModel.TableRow t in rowsList)
            {
                t.Height = LengthUnitConverter.ConvertToGlobalUnits(rowHeight);
            }
            foreach (PageReportModel.TableColumn tableColumn in table.TableColumns)
            {
                tableColumn.Width = LengthUnitConverter.ConvertToGlobalUnits(columnWidth);
            }
        }
        private void SetLocation(PageReportModel.Table table, DesignPoint? location)
        {
            // Without a location from the request the table goes to the default offset for the
            // report type and page settings.
            if (!location.HasValue)
            {
                SetDefaultLocation(table);
                return;
            }
            table.Top = LengthUnitConverter.ConvertToGlobalUnits(location.Value.Top);
            table.Left = LengthUnitConverter.ConvertToGlobalUnits(location.Value.Left);
        }
        private void SetDefaultLocation(PageReportModel.Table table)
        {
            table.Top = LengthUnitConverter.ConvertToGlobalUnits(ReportLayoutHelper.CalculateTopOffset(_model.ReportType, _model.PageSettings));
            table.Left = LengthUnitConverter.ConvertToGlobalUnits(ReportLayoutHelper.CalculateLeftOffset());
        }
        private List<PageReportModel.TableRow> CreateSummaryRows()
        {
            // An empty result is replaced by one row made from null cells, so the footer and the
            // group footers always get at least one row.
            List<PageReportModel.TableRow> rows = _layoutCore.CreateSummaryRows(_model).ToList();
            if (rows.Count <= 0)
            {
                rows = new List<PageReportModel.TableRow>
                {
                    TableLayoutHelper.CreateTableRow(null)
                };
            }
            return rows;
        }
        public PageReportModel.ReportItem Build(PageReportModel.Report report, ItemCreationRequest request = null)
        {
            // An item already present in the request is reused and filled in, and otherwise a new
            // table is created.
            PageReportModel.Table table = request?.Item as PageReportModel.Table ?? TableLayoutHelper.CreateTable();
            // Location is set first because SetSize later reads table.Left to work out column
            // width.
            SetLocation(table, request?.Location);
            // Summary rows are materialized once, since the same list feeds both the table footer
            // and the group footers.
            List<PageReportModel.TableRow> summaryRows = CreateSummaryRows();
            PageReportModel.Length designWidth = request?.Size.Width ?? PageReportModel.Length.Empty;
            AddHeaderAndFooter(summaryRows, report, table, designWidth, request != null);
            AddGroups(summaryRows, table);
            AddDetails(report, table, designWidth);
            ApplyStyle(table);
            // Default sizing is used only for a request whose size is empty in both dimensions,
            // and never when Build is called without a request.
            SetProperties(report, table, request?.Size, request != null && IsEmpty(request.Size));
            return table;
        }
        private bool IsEmpty(DesignSize size)
        {
            // Both dimensions must be zero or undefined. A width of zero with a height of 2in
            // counts as not empty.
            return (size.Width.IsZero || size.Width.IsUndefined) && (size.Height.IsZero || size.Height.IsUndefined);
        }
    }
}

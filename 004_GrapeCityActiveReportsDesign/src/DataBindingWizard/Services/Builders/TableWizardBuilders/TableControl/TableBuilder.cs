/*
 * Builds a complete table report item from the wizard model. Build reuses or creates the table,
 * places it, and makes the summary rows. It then fills the header and footer, the groups, and the
 * details through a layout core chosen at construction: the rows layout when the grouping settings
 * ask for it, otherwise the columns layout. Finally it applies styles, sizes the table, and sets
 * its data properties. The same summary rows feed both the table footer and every group footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Cores;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Cores.ColumnsType;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Cores.RowsType.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using CommonTools = GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.TableControl
{
    internal class TableBuilder : ReportItemBuilderBase
    {
        private TableWizardModel _model;
        private ILayoutCore _layoutCore;
        private TableElementsFactory _tableElementsFactory;

        public TableBuilder(TableWizardModel model, IReportWizardNameCreationService nameCreationService)
        {
            _model = model;
            _tableElementsFactory = new TableElementsFactory(nameCreationService);
            // A null grouping settings object also falls back to the columns layout. Only
            // IsRowsLayout being true selects RowsLayoutCore.
            _layoutCore = _model.TableGroupingsSettings == null || !_model.TableGroupingsSettings.IsRowsLayout
                ? (ILayoutCore)new ColumnsLayoutCore(_tableElementsFactory)
                : new RowsLayoutCore(_tableElementsFactory);
        }

        private void AddHeaderAndFooter(
            IEnumerable<TableRow> footerRows,
            Report report,
            Table table,
            Length initialWidth,
            bool limitColumnMaxSize = false)
        {
            table.Header = _layoutCore.CreateHeader(table, _model, report, initialWidth, limitColumnMaxSize);
            table.Footer = _layoutCore.CreateFooter(footerRows);
        }

        private void ApplyStyle(Table table)
        {
            _model.StylesRootNode?.ApplyStyle(table);
        }

        private void AddDetails(Report report, Table table, Length initialWidth)
        {
            // Details can be null when there are no columns, so sorting is attempted only when
            // both the details and the data columns exist.
            table.Details = _layoutCore.CreateDetails(_model, report, table, initialWidth);
            if (table.Details is null || _model.TableColumnsSettings?.Columns is null)
            {
                return;
            }


            // Sorts are derived from each column's sorting item and source field. A null result
            // means there is nothing to add.
            var sorts = SortingsTools.GetColumnSorts(_model.TableColumnsSettings.Columns.Select(x => (x.SortingItem, x.SourceFieldName)));

            if (sorts == null)
            {
                return;
            }

            table.Details.Sorting.AddRange(sorts);
        }

        private void AddGroups(IEnumerable<TableRow> footerRows, Table table)
        {
            // A null settings object, a null collection, or an empty collection all count as no
            // groupings, and in that case no groups are built.
            if (_model.TableGroupingsSettings?.TableGroupings?.Any() != true)
            {
                return;
            }

            var groups = _layoutCore.CreateGroups(_model, table, footerRows);
            table.TableGroups.AddRange(groups);
        }

        private void SetProperties(Report report, Table table, DesignSize? size, bool limitColumnMaxSize = false)
        {
            SetSize(report, table, size, limitColumnMaxSize);
            SetDataProperties(table);
        }

        private void SetDataProperties(Table table)
        {
            table.DataSetName = _model.TableFieldsSettings.DataSetName;
            table.DetailDataElementOutput = DataElementOutput.Output;

            // RepeatOnNewPage is set only when the layout core actually produced a header.
            if (table.Header is not null)
            {
                table.Header.RepeatOnNewPage = true;
            }

            table.PreventOrphanedHeader = true;
            table.PreventOrphanedFooter = true;
        }

        private void SetSize(Report report, Table table, DesignSize? size, bool limitColumnMaxSize = false)
        {
            Length initialTableWidth = size?.Width ?? Length.Empty;
            // Every column gets the same width, derived from the report, the table's Left offset,
            // the column count, and the requested width. The table width is that width multiplied
            // by the count; for example, a 1in column with 4 columns gives a 4in table.
            var columnWidth = ColumnTools.CalculateColumnWidth(report, table.Left, table.TableColumns.Count, initialTableWidth, limitColumnMaxSize);

            table.Width = CommonTools.UnitConverter.ConvertToGlobalUnits(Length.Multiply(columnWidth, table.TableColumns.Count))!;

            Length initialTableHeight = size?.Height ?? Length.Empty;

            var headerRows = table.Header?.TableRows ?? Enumerable.Empty<TableRow>();
            var detailsRows = table.Details?.TableRows;
            var footerRows = table.Footer?.TableRows;
            // Rows from the table header, details, and footer and from each group's header and
            // footer are collected. The count sizes the table, and every collected row gets the
            // same computed height. A missing section contributes no rows.
            var allRows = headerRows
                .Concat(detailsRows ?? Enumerable.Empty<TableRow>())
                .Concat(footerRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.TableGroups.SelectMany(group =>
                {
                    var header = group.Header?.TableRows;
                    var footer = group.Footer?.TableRows;
                    return (header ?? Enumerable.Empty<TableRow>())
                        .Concat(footer ?? Enumerable.Empty<TableRow>());
                })).ToList();

            // Besides the total height, rowHeight is returned through the out parameter and then
            // applied to every collected row.
            var tableHeight = TableHelpers.CalculateTableHeight(report, table, _model.ReportType,
                _model.PageSettings, initialTableHeight, allRows.Count, out var rowHeight);

            table.Height = CommonTools.UnitConverter.ConvertToGlobalUnits(tableHeight)!;

            foreach (var row in allRows)
            {
                row.Height = CommonTools.UnitConverter.ConvertToGlobalUnits(rowHeight)!;
            }

            foreach (var column in table.TableColumns)
            {
                column.Width = CommonTools.UnitConverter.ConvertToGlobalUnits(columnWidth)!;
            }
        }

        private void SetLocation(Table table, DesignPoint? location)
        {
            if (location is null)
            {
                SetDefaultLocation(table);
                return;
            }

            table.Top = CommonTools.UnitConverter.ConvertToGlobalUnits(location.Value.Top)!;
            table.Left = CommonTools.UnitConverter.ConvertToGlobalUnits(location.Value.Left)!;
        }

        private void SetDefaultLocation(Table table)
        {
            table.Top = CommonTools.UnitConverter.ConvertToGlobalUnits(ReportHelpers.CalculateTopOffset(_model.ReportType, _model.PageSettings))!;
            table.Left = CommonTools.UnitConverter.ConvertToGlobalUnits(ReportHelpers.CalculateLeftOffset())!;
        }

        private List<TableRow> CreateSummaryRows()
        {
            var summaryRows = _layoutCore.CreateSummaryRows(_model).ToList();

            if (summaryRows.Count <= 0)
            {
                // When no summary rows exist, one blank row is still made so the footer has
                // content. In the columns layout, one blank cell per grouping is added to match
                // the group columns that the header and details put first. For example, 3 columns
                // and 2 groupings give a 5-cell row. The rows layout uses only the data-column
                // cells.
                var emptyCells = _model.TableColumnsSettings?.Columns?.Select(x => _tableElementsFactory.CreateTableCell(string.Empty, false, 1)).ToArray() ?? Array.Empty<TableCell>();

                var cells = _model.TableGroupingsSettings?.IsRowsLayout != true
                ? emptyCells.Concat(_model.TableGroupingsSettings?.TableGroupings?.Select(x => _tableElementsFactory.CreateTableCell(string.Empty, false, 1)) ?? Array.Empty<TableCell>()).ToArray()

                : emptyCells;
                var emptyRow = _tableElementsFactory.CreateTableRow(cells);

                summaryRows = new List<TableRow>()
                {
                    emptyRow
                };
            }

            return summaryRows;
        }

        public override ReportItem Build(Report report, ReportItemWizardSettings? settings = null)
        {
            // An existing table passed in settings.Item is filled in place; otherwise a new table
            // is created.
            var item = settings?.Item as Table ?? _tableElementsFactory.CreateTable();

            // Location must be set before SetSize, which reads table.Left to compute the column
            // width.
            SetLocation(item, settings?.Location);

            var summaryRows = CreateSummaryRows();

            // Without settings the width is Length.Empty. With settings, the given width goes to
            // the header and details builders.
            var initialWidth = settings != null ? settings.Size.Width : Length.Empty;

            // The header limits column size whenever settings are given. The final sizing call
            // instead limits only when the given size is empty.
            AddHeaderAndFooter(summaryRows, report, item, initialWidth, settings != null);
            AddGroups(summaryRows, item);
            AddDetails(report, item, initialWidth);
            ApplyStyle(item);

            // Sizing runs last because it counts the table's columns and the rows of every section
            // added above.
            SetProperties(report, item, settings?.Size, settings != null && IsEmpty(settings.Size));

            return item;
        }

        /// <summary>
        /// A size is empty only when both the width and the height are zero or undefined. For
        /// example, width 0 with height 2in is not empty.
        /// </summary>
        private bool IsEmpty(DesignSize size)
        {
            return (size.Width.IsZero || size.Width.IsUndefined) && (size.Height.IsZero || size.Height.IsUndefined);
        }
    }
}

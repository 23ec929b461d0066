/*
 * Builds a table report item from the wizard model. It places the table, creates summary rows used
 * as footers, adds header and footer, groups, details with sorts and style, and finally sizes the
 * table and sets data properties. Sizing has to come last because it counts every row already
 * attached to the header, details, footer and group headers and footers. Layout-specific parts
 * come from a rows-layout builder or a wizard builder, chosen once in the constructor.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

using System;
using System.Collections.Generic;
using System.Linq;
using DdrDesigner.Tools;
using PageReportModel;

internal class TableBuilder2 : ReportItemBuilder
{
    private readonly TableSettingsModel _model;
    private readonly ITableBuilder _layoutCore;
    private readonly TableElementsFactory _tableElementsFactory;

    public TableBuilder2(TableSettingsModel model, NameCreationService2 nameCreationService)
    {
        _model = model;
        _tableElementsFactory = new TableElementsFactory(nameCreationService);
        // A null TableGroupingsSettings fails the pattern, so the wizard builder is used.
        _layoutCore = _model.TableGroupingsSettings is { IsRowsLayout: true } ?
            new DirectTableBuilder(_tableElementsFactory) :
            new WizardTableBuilder(_tableElementsFactory);
    }

    private void AddHeaderAndFooter(
        IEnumerable<TableRow> footerRows,
        PageReportModel.Report report,
        Table table,
        Length initialWidth,
        bool limitColumnMaxSize = false)
    {
        table.Header = _layoutCore.CreateHeader(table, _model, report, initialWidth, limitColumnMaxSize);
        table.Footer = _layoutCore.CreateFooter(footerRows);
    }

    private void ApplyStyle(Table table) => _model.StylesRootNode?.ApplyStyle(table);

    private void AddDetails(PageReportModel.Report report, Table table, Length initialWidth)
    {
        table.Details = _layoutCore.CreateDetails(_model, report, table, initialWidth);
        // Without details or columns no sorting is attached.
        if (table.Details == null || _model.TableColumnsSettings?.Columns == null)
        {
            return;
        }

        // Produces sorts from each column's sorting item and source field. A null result leaves
        // the details unsorted.
        var sortBy = ColumnSorts.GetColumnSorts(
            _model.TableColumnsSettings.Columns.Select(x => (x.SortingItem, x.SourceFieldName)));

        if (sortBy == null)
        {
            return;
        }
        table.Details.Sorting.AddRange(sortBy);
    }

    private void AddGroups(IEnumerable<TableRow> footerRows, Table table)
    {
        // Dereferences TableGroupingsSettings, so it must be set when Build runs.
        if (!_model.TableGroupingsSettings.TableGroupings.Any())
        {
            return;
        }

        // The same summary rows passed to the footer are also handed to the group builder.
        var tableGroups = _layoutCore.CreateGroups(_model, table, footerRows);
        table.TableGroups.AddRange(tableGroups);
    }

    private void SetProperties(
        PageReportModel.Report report,
        Table table,
        DesignSize? size,
        bool limitColumnMaxSize = false)
    {
        SetSize(report, table, size, limitColumnMaxSize);
        SetDataProperties(table);
    }

    private void SetDataProperties(Table table)
    {
        table.DataSetName = _model.TableFieldsSettings.DataSetName;
        table.DetailDataElementOutput = DataElementOutput.Auto;

        if (table.Header != null)
        {
            table.Header.RepeatOnNewPage = true;
        }

        table.PreventOrphanedHeader = true;
        table.PreventOrphanedFooter = true;
    }

    private void SetSize(
        PageReportModel.Report report,
        Table table,
        DesignSize? size,
        bool limitColumnMaxSize = false)
    {
        var widthInPixel = size?.Width ?? Length.Empty;
        // The column width is derived from the requested width and the current column count, which
        // is why columns must already exist.
        var columnWidth = ColumnWidthCalculator.CalculateColumnWidth(
            report,
            table.Left,
            table.TableColumns.Count,
            widthInPixel,
            limitColumnMaxSize);

        // The table width is one column width times the count, so 3 columns at 2 cm give 6 cm.
        table.Width =
            Length.Multiply(columnWidth, table.TableColumns.Count).ConvertToGlobalUnits();

        var heightInCm = size?.Height ?? Length.Empty;
        // Header or footer sections that are not HeaderFooter contribute no rows.
        var rows =
            ((table.Header as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>())
            .Concat(table.Details?.TableRows ?? Enumerable.Empty<TableRow>())
            .Concat((table.Footer as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>())
            .Concat(table.TableGroups.SelectMany(
                group => ((group.Header as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>())
                         .Concat((group.Footer as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>())))
            .ToList();

        // The height is computed from the total row count and also returns one row height, which
        // every row then receives.
        table.Height = TableHeightCalculator.CalculateTableHeight(
            report,
            table,
            _model.ReportType,
            _model.PageSettings,
            heightInCm,
            rows.Count,
            out var rowHeight).ConvertToGlobalUnits();

        foreach (var row in rows)
        {
            row.Height = rowHeight.ConvertToGlobalUnits();
        }

        foreach (var column in table.TableColumns)
        {
            column.Width = columnWidth.ConvertToGlobalUnits();
        }
    }

    private void SetLocation(Table table, DesignPoint? location)
    {
        // Without a location the table goes to the default top and left offsets for the report
        // type and page settings.
        if (!location.HasValue)
        {
            SetDefaultLocation(table);
            return;
        }

        table.Top = location.Value.Top.ConvertToGlobalUnits();
        table.Left = location.Value.Left.ConvertToGlobalUnits();
    }

    private void SetDefaultLocation(Table table)
    {
        table.Top = ReportLayoutHelper.CalculateTopOffset(_model.ReportType, _model.PageSettings).ConvertToGlobalUnits();
        table.Left = ReportLayoutHelper.CalculateLeftOffset().ConvertToGlobalUnits();
    }

    /// <summary>
    /// When the layout builder yields no summary rows, this makes a single row of empty cells. It
    /// has one cell per column, plus one per grouping outside rows layout. For example, 3 columns
    /// and 2 groupings give 5 cells.
    /// </summary>
    private List<TableRow> CreateSummaryRows()
    {
        var summaryRows = _layoutCore.CreateSummaryRows(_model).ToList();

        if (summaryRows.Count <= 0)
        {
            var columnsCells = _model.TableColumnsSettings?.Columns?
                .Select(x => _tableElementsFactory.CreateTableCell(string.Empty)).ToArray();

            var cells = columnsCells ?? Array.Empty<TableCell>();
            if (!_model.TableGroupingsSettings.IsRowsLayout)
            {
                cells = cells.Concat(
                    _model.TableGroupingsSettings.TableGroupings?.Select(
                        x => _tableElementsFactory.CreateTableCell(string.Empty)).ToArray()).ToArray() ?? Array.Empty<TableCell>();
            }

            var tableRow = _tableElementsFactory.CreateTableRow(
                cells);

            summaryRows = new List<TableRow> { tableRow };
        }

        return summaryRows;
    }

    public override ReportItem Build(PageReportModel.Report report, ReportItemCreationArgs2 settings = null)
    {
        // An existing Table passed in settings is filled in place; otherwise a new one is created.
        var table = settings?.Item as Table ?? _tableElementsFactory.CreateTable();

        SetLocation(table, settings?.Location);

        var footerRows = CreateSummaryRows();
        // Reads settings.Size whenever settings is given.
        var initialWidth = settings != null ? settings.Size.Width : Length.Empty;
        // Column width limiting is requested for the header whenever settings are supplied.
        AddHeaderAndFooter(footerRows, report, table, initialWidth, settings != null);
        AddGroups(footerRows, table);
        AddDetails(report, table, initialWidth);
        ApplyStyle(table);
        // Sizing limits column width only when settings are supplied and their size is empty.
        SetProperties(report, table, settings?.Size, settings != null && IsEmpty(settings.Size));

        return table;
    }

    private bool IsEmpty(DesignSize size)
    {
        // Empty means both dimensions are zero or undefined. One set dimension makes the size
        // non-empty.
        return (size.Width.IsZero || size.Width.IsUndefined) && (size.Height.IsZero || size.Height.IsUndefined);
    }
}

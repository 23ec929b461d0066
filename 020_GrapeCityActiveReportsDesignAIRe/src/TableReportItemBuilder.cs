/*
 * Builds one page-report Table from a single table definition. BuildReportItem sets the order of
 * steps: it creates the table and places it at the origin, builds the summary rows, fills the
 * header and footer, groups and details through the section factory, and then sizes the table and
 * sets its data properties. The same summary row list is handed to both the footer and the group
 * sections. Every length is converted to the measurement units in the converter settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts;

internal sealed class TableReportItemBuilder
{
    private TableDefinition _model;
    /// <summary>
    /// Section factory for the header, footer, group, detail and summary rows; it wraps the same
    /// TableBuilder held in _tableElementsFactory.
    /// </summary>
    private ITableStructureBuilder _layoutCore;
    private TableBuilder _tableElementsFactory;
    private ConverterSettings _converterSettings;

    public TableReportItemBuilder(TableDefinition model, ConverterSettings tableConverterSettings)
    {
        // Both arguments are required, and a null throws before any builder is created.
        _model = model ?? throw new ArgumentNullException(nameof(model));
        _converterSettings = tableConverterSettings ?? throw new ArgumentNullException(nameof(tableConverterSettings));
        _tableElementsFactory = new TableBuilder(_converterSettings);
        _layoutCore = new TableSectionFactory(_tableElementsFactory);
    }

    private void AddHeaderAndFooter(IEnumerable<TableRow> footerRows, Table table)
    {
        table.Header = _layoutCore.CreateHeader(table, _model, _converterSettings.DataSetName!);
        table.Footer = _layoutCore.CreateFooter(footerRows);
    }

    private void AddDetails(Table table)
    {
        table.Details = _layoutCore.CreateDetails(_model, table);
    }

    private bool IsDefinitionContainsGroups()
    {
        // A null group list and an empty one both mean the table has no groups.
        return _model.TableGroups != null && _model.TableGroups.Any();
    }

    private void AddGroups(IEnumerable<TableRow> footerRows, Table table)
    {
        if (!IsDefinitionContainsGroups())
        {
            return;
        }

        var groups = _layoutCore.CreateGroups(_model, table, footerRows);

        table.TableGroups.AddRange(groups);
    }

    private void SetProperties(Table table)
    {
        SetSize(table);
        SetDataProperties(table);
    }

    private void SetDataProperties(Table table)
    {
        table.DataSetName = _converterSettings.DataSetName!;
        table.DetailDataElementOutput = DataElementOutput.Output;

        // RepeatOnNewPage is set only when CreateHeader produced a header.
        if (table.Header != null)
        {
            table.Header.RepeatOnNewPage = true;
        }

        table.PreventOrphanedHeader = true;
        table.PreventOrphanedFooter = true;
    }

    private (Length tableWidth, Length tableHeight, Length cellWidth, Length cellHeight) CalculateSizes(int columnCount, int rowCount)
    {
        Length cellWidth, cellHeight;
        var userSize = _converterSettings.ComponentSize;

        // The user size applies only when it is valid and both counts are positive, and it is
        // split evenly: a 6 in by 2 in size with 3 columns and 4 rows gives 2 in by 0.5 in cells.
        // Otherwise the default cell sizes are multiplied out, so zero columns or zero rows give a
        // zero width or height.
        if (userSize != null && userSize.IsValid && columnCount > 0 && rowCount > 0)
        {
            cellWidth = new Length(userSize.Width.ToInches() / columnCount, Length.Unit.Inches);
            cellHeight = new Length(userSize.Height.ToInches() / rowCount, Length.Unit.Inches);
            return (userSize.Width, userSize.Height, cellWidth, cellHeight);
        }

        cellWidth = ReportDefaults.ColumnWidth;
        cellHeight = ReportDefaults.RowHeight;

        return (Length.Multiply(cellWidth, columnCount), Length.Multiply(cellHeight, rowCount), cellWidth, cellHeight);
    }

    private void SetSize(Table table)
    {
        // Gathers the rows of the table header, details and footer and of every group header and
        // footer. A section that is null or is not a HeaderFooter adds no rows, and the total
        // count drives the height split.
        var rows = ((table.Header as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>())
                    .Concat(table.Details?.TableRows ?? Enumerable.Empty<TableRow>())
                    .Concat((table.Footer as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>())
                    .Concat(table.TableGroups.SelectMany(group =>
                    {
                        var groupHeaderRows = (group.Header as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>();
                        var groupFooterRows = (group.Footer as HeaderFooter)?.TableRows ?? Enumerable.Empty<TableRow>();
                        return groupHeaderRows.Concat(groupFooterRows);
                    }))
                    .ToList();

        (Length tableWidth, Length tableHeight, Length cellWidth, Length cellHeight) = CalculateSizes(table.TableColumns.Count, rows.Count);
        table.Width = UnitConverter.ConvertToUnit(tableWidth, _converterSettings.MeasurementUnits);
        table.Height = UnitConverter.ConvertToUnit(tableHeight, _converterSettings.MeasurementUnits);

        // Every collected row gets the same cell height, and every column below gets the same cell
        // width.
        foreach (var row in rows)
        {
            row.Height = UnitConverter.ConvertToUnit(cellHeight, _converterSettings.MeasurementUnits);
        }

        foreach (var column in table.TableColumns)
        {
            column.Width = UnitConverter.ConvertToUnit(cellWidth, _converterSettings.MeasurementUnits);
        }
    }

    private void SetDefaultLocation(Table table)
    {
        table.Top = UnitConverter.ConvertToUnit(new Length(0d, Length.Unit.Inches), _converterSettings.MeasurementUnits);
        table.Left = UnitConverter.ConvertToUnit(new Length(0d, Length.Unit.Inches), _converterSettings.MeasurementUnits);
    }

    private List<TableRow> CreateSummaryRows()
    {
        var rows = _layoutCore.CreateSummaryRows(_model).ToList();

        // When no summary rows are produced, one row of empty cells is used, with one cell per
        // Body entry, or no cells if Body is null, so the list returned is never empty.
        if (rows.Count <= 0)
        {
            var simpleRow = _tableElementsFactory.CreateTableRow(_model.Body?.Select(x => _tableElementsFactory.CreateTableCell(string.Empty, false, 1))?.ToArray() ?? Array.Empty<TableCell>());
            rows = new List<TableRow> { simpleRow };
        }

        return rows;
    }

    /// <summary>
    /// Builds report item
    /// </summary>
    public ReportItem BuildReportItem()
    {
        var table = _tableElementsFactory.CreateTable();
        SetDefaultLocation(table);

        // Summary rows are built before the sections because both the footer and the groups take
        // this list.
        var footerRows = CreateSummaryRows();

        AddHeaderAndFooter(footerRows, table);
        AddGroups(footerRows, table);
        AddDetails(table);

        // Properties come last because SetSize counts the rows of every section and the header
        // must already exist before RepeatOnNewPage can be set.
        SetProperties(table);
        return table;
    }
}

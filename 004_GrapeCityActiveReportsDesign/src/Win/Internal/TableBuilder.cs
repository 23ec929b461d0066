/*
 * Converts the tables in the OCR result into report Table items. BuildTables skips any table that
 * intersects a priority polygon and hands each remaining one to CreateTable. CreateTable
 * normalizes the cells into a grid, prepares one TableRow per grid row and adds a text box cell
 * for each grid cell via AddTableCell, which places rows in the header or the details. It then
 * adds the columns, and SetHeight sizes the rows and sums only the rows placed in the header or
 * details. Rows must therefore be assigned before SetHeight runs.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

internal class TableBuilder : OcrReportItemBuilder
{
	private readonly ReportImageOcrResult _ocrResult;

	public TableBuilder(Image sourceImage, PageLayoutSettings pageSettings, ReportFromImageOptions model, NameCreationService2 nameCreationService) : base(sourceImage, pageSettings, model, nameCreationService)
	{
		// The result is required at construction, so a missing one throws here rather than during
		// building.
		_ocrResult = model.ReportFromImageResult ?? throw new ArgumentNullException(nameof(model.ReportFromImageResult));
	}

	internal void BuildTables(Action<ReportItem> addToReport)
	{
		if (OcrSettings?.ReportFromImageResult?.Tables == null)
		{
			return;
		}

		var tablePolygons = PriorityPolygonSelector.GetPriorityPolygons(_ocrResult);

		// The index grows only for tables that are built, so names stay consecutive (Table1,
		// Table2) even when a skipped table lies between them.
		int tableIndex = 1;
		foreach (var tableItem in OcrSettings.ReportFromImageResult.Tables)
		{
			// A table is skipped if its first bounding region meets any priority polygon; a table
			// with no bounding regions makes First() throw.
			var t = tablePolygons.FirstOrDefault(x => x.Intersects(tableItem.BoundingRegions.First()));
			if (t == null)
			{
				var table = CreateTable(tableItem, OcrSettings.TableAsSingleRow, tableIndex++);
				addToReport?.Invoke(table);
			}
		}
	}

	private Table CreateTable(DocumentTable tableItem, bool tableAsSingleRow, int tableIndex)
	{ 
		var table = new Table { Name = "Table" + tableIndex.ToString() };
		var boundingBoxesRegion = tableItem.BoundingRegions.FirstOrDefault();
		SetBounds(boundingBoxesRegion, table);
		// The pixel width is scaled by ScaleFactor, converted to twips at DpiX and expressed in
		// points; FixedHeight set on the next line is later replaced by SetHeight.
		table.FixedWidth = Length.FromTwips(PixelsToTwips(boundingBoxesRegion.Width * ScaleFactor, DpiX), Length.Unit.Points);
		table.FixedHeight = Length.FromTwips(PixelsToTwips(boundingBoxesRegion.Height * ScaleFactor, DpiY), Length.Unit.Points);

		var normalizedCells = TableGridNormalizer.Normalize(tableItem.Cells, out var rowHeights, out var colWidths);

		// prepare mapping between grid rows and table rows
		var rowMap = Enumerable.Range(0, rowHeights.Length).ToDictionary(i => i, _ => new TableRow());

		// Cells are taken row-major, so each row's cell list follows column order and header rows
		// are added in row order.
		foreach (var normalizedCell in normalizedCells.OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex))
		{
			// The OCR line mapped to the cell is used when one exists; otherwise a line is built
			// from the cell content with an empty polygon.
			var textItem = TextItemsMap.TableItems.ContainsKey(normalizedCell.Cell)
				? TextItemsMap.TableItems[normalizedCell.Cell]
				: new DocumentLine(normalizedCell.Content ?? string.Empty, new Polygon());

			var textItemFontSize = FontSizeCalculator.GetFontSize(PixelsToTwips, ScaleFactor, DpiX, textItem.Polygon, normalizedCell.Cell.BoundingRegions.First());

			AddTableCell(table, normalizedCell, textItem.Content, rowMap, tableAsSingleRow, textItemFontSize.ToString());
		}

		AddTableColumns(table.TableColumns, colWidths);
		SetHeight(table, rowMap, rowHeights);

		return table;
	}

	private void AddTableCell(Table table, GridCell cell, string content, Dictionary<int, TableRow> rowMap, bool tableAsSingleRow, string fontSize)
	{
		var textBox = (TextBox)CreateComponent(typeof(TextBox));
		textBox.Value = content;
		if (!string.IsNullOrWhiteSpace(fontSize))
		{
			textBox.Style.FontSize = fontSize;
		}

		// rowMap holds indices 0 to rowHeights.Length - 1, so a cell row index outside that range
		// throws here.
		var row = rowMap[cell.RowIndex];

		// Once a row is in the header, the check below keeps it out of the details, so every cell
		// in that row lands in the header.
		if (cell.Kind == CellKind.ColumnHeader || cell.Kind == CellKind.RowHeader)
		{
			if (!table.Header.TableRows.Contains(row))
			{
				table.Header.TableRows.Add(row);
			}
		}

		if (cell.Cell.Spans != null)
		{
			ApplyStyle(textBox.Style, cell.Cell.Spans.FirstOrDefault());
		}
			
		// In single-row mode, a cell is dropped once it falls past the existing detail rows. With
		// one header row and one detail row, a cell in grid row 2 gives 2 - 1 = 1 >= 1 and is
		// dropped, along with its already built text box.
		if (tableAsSingleRow && table.Details.TableRows.Count >= 1 && (cell.RowIndex - table.Header.TableRows.Count) >= table.Details.TableRows.Count)
		{
			return;
		}

		if (!table.Details.TableRows.Contains(row) && !table.Header.TableRows.Contains(row))
		{
			table.Details.TableRows.Add(row);
		}

		var cells = row.TableCells;
		// Row span is forced to 1 in single-row mode because the rows it would span are dropped.
		var tableCell = new TableCell { ColSpan = cell.ColumnSpan, RowSpan = tableAsSingleRow ? 1 : cell.RowSpan };
		tableCell.ReportItems.Add(textBox);

		cells.Add(tableCell);
	}

	private void AddTableColumns(IList<TableColumn> tableColumns, float[] colWidths)
	{
		for (int i = 0; i < colWidths.Length; i++)
		{
			// Each grid column width is converted the same way as the table's FixedWidth.
			tableColumns.Add(new TableColumn { Width = Length.FromTwips(PixelsToTwips(colWidths[i] * ScaleFactor, DpiX), Length.Unit.Points) });
		}
	}

	private void SetHeight(Table table, Dictionary<int, TableRow> rowMap, float[] rowHeights)
	{
		for (int i = 0; i < rowHeights.Length; i++)
		{
			// rowMap is built from the same rowHeights length, so this lookup succeeds for every
			// index.
			if (!rowMap.TryGetValue(i, out TableRow tableRow))
			{
				continue;
			}

			tableRow.Height = Length.FromTwips(PixelsToTwips(rowHeights[i] * ScaleFactor, DpiY), Length.Unit.Points);
		}

		// Only header and detail rows are summed, so rows dropped in single-row mode add nothing:
		// row heights of 20, 30 and 30 points with one header row and one detail row give 50.
		var tableHeight = Length.Zero;
		foreach (var tableRow in table.Header.TableRows)
		{
			tableHeight += tableRow.Height;
		}
		foreach (var tableRow in table.Details.TableRows)
		{
			tableHeight += tableRow.Height;
		}

		table.Height = tableHeight;
		// This replaces the FixedHeight that CreateTable took from the bounding region.
		table.FixedHeight = tableHeight;
	}
}

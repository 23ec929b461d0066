/*
 * Converts tables from the OCR result into report Table items, skipping any table whose first
 * bounding region intersects a priority polygon. CreateTable sizes the table from that region and
 * normalizes its cells into row and column indexes plus row heights and column widths. It then
 * creates one TableRow per row height up front. Cells are visited row by row, left to right; each
 * becomes a text box inside a TableCell, and a row holding header cells moves into the table
 * header. Finally columns get widths, rows get heights (pixels scaled and converted to twips), and
 * the table height becomes the sum of its attached rows.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.Base;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PolygonTools = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Extensions.OcrPolygonExtensions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Builder.ComponentBuilders
{
    using PageSettings = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettings;

    using Image = System.Drawing.Image;
    internal class OcrTableBuilder : OcrBuilderBase
    {
        /// <summary>
        /// Set from the model in the constructor, which throws ArgumentNullException when the model
        /// has no ReportFromImageResult.
        /// </summary>
        private readonly ReportImageOcrResult _ocrResult;

        public OcrTableBuilder(Image sourceImage, PageSettings pageSettings, ReportFromImageSettings model,
            IReportWizardNameCreationService nameCreationService) : base(sourceImage, pageSettings, model, nameCreationService)
        {
            _ocrResult = model.ReportFromImageResult ?? throw new ArgumentNullException(nameof(model.ReportFromImageResult));
        }

        internal void BuildTables(Action<ReportItem> addToReport)
        {
            if (OcrSettings?.ReportFromImageResult?.Tables == null)
                return;
            var priorityPolygons = PriorityPolygonsTools.GetPriorityPolygons(_ocrResult);
            // The index advances only for tables actually built, so skipped tables leave no gaps:
            // Table1, Table2 and so on.
            var index = 1;
            foreach (var table in OcrSettings.ReportFromImageResult.Tables)
            {
                // First() throws if a table has no bounding regions.
                if (priorityPolygons.FirstOrDefault(x => PolygonTools.Intersects(x, table.BoundingRegions.First())) != null)
                    continue;
                var tableAsComponents = CreateTable(table, OcrSettings.TableAsSingleRow, index++);
                // A null callback is tolerated; the table is then built but not added anywhere.
                addToReport?.Invoke(tableAsComponents);
            }
        }

        private Table CreateTable(DocumentTable tableItem, bool tableAsSingleRow, int tableIndex)
        {
            Table table = new Table() { Name = "Table" + tableIndex };
            var polygon = tableItem.BoundingRegions.FirstOrDefault();
            SetBounds(polygon, table);
            // These fixed sizes come from the table polygon; SetHeight later overwrites
            // FixedHeight with the summed row heights.
            table.FixedWidth = Length.FromTwips(PixelsToTwips(polygon.Width * ScaleFactor, DpiX));
            table.FixedHeight = Length.FromTwips(PixelsToTwips(polygon.Height * ScaleFactor, DpiY));
            var normalizedCells = TableItemsNormalizer.Normalize(tableItem.Cells, out float[] rowHeights, out float[] colWidths);
            // Rows are keyed 0 to rowHeights.Length - 1; a cell whose RowIndex falls outside that
            // range makes the lookup in AddTableCell throw.
            Dictionary<int, TableRow> rowMap = Enumerable.Range(0, rowHeights.Length).ToDictionary(i => i, i => new TableRow());

            // Ordering makes rows enter Details in ascending order and cells enter each row left
            // to right, which AddTableCell relies on when appending cells.
            var orderedCellsWithRows = normalizedCells
                .OrderBy(c => c.RowIndex)
                .ThenBy(c => c.ColumnIndex);

            foreach (var cellWrapper in orderedCellsWithRows)
            {
                // Uses the recognized line mapped to this cell when there is one; otherwise a
                // placeholder line with the cell's content (empty if null) and a zero polygon.
                var item = TextItemsMap.TableItems.ContainsKey(cellWrapper.Cell) ? 
                    TextItemsMap.TableItems[cellWrapper.Cell] :
                    new DocumentLine(cellWrapper.Content ?? string.Empty, new Polygon(0, 0, 0, 0));
                // The font size is derived from the line's polygon together with the cell's first
                // bounding region.
                var fontSize = Tools.OcrFontTools.GetFontSize(PixelsToTwips, ScaleFactor, DpiX, item.Polygon ?? null,
                     cellWrapper.Cell.BoundingRegions.First()).ToString();
                AddTableCell(table, cellWrapper, item.Content, rowMap, tableAsSingleRow, fontSize);
            }

            AddTableColumns(table.TableColumns, colWidths);
            SetHeight(table, rowMap, rowHeights);
            return table;
        }

        private void AddTableCell(Table table, DocumentTableCellWrapper cell, string content,
            Dictionary<int, TableRow> rowMap, bool tableAsSingleRow, string fontSize)
        {
            // The text box and its style are prepared before the single-row check below, so a
            // dropped cell still goes through this work.
            var item = (TextBox)CreateComponent(typeof(TextBox));
            item.Value = content;
            if(!string.IsNullOrWhiteSpace(fontSize))
                item.Style.FontSize = fontSize;
            var row = rowMap[cell.RowIndex];
            // One header cell is enough to move its whole row from Details into Header, and it
            // stays there for the rest of that row's cells.
            if (cell.Kind == CellKind.ColumnHeader || cell.Kind == CellKind.RowHeader)
                if (!table.Header.TableRows.Contains(row))
                {
                    table.Details.TableRows.Remove(row);
                    table.Header.TableRows.Add(row);
                }
            // Only the first span of the cell is applied.
            if(cell.Cell.Spans != null)
                ApplyStyle(item.Style, cell.Cell.Spans.FirstOrDefault());
            // add row to the table rows only if the table must remain the multi row, tableAsSingleRow if false
            if (tableAsSingleRow && table.Details.TableRows.Count >= 1 &&
                (cell.RowIndex - table.Header.TableRows.Count) >= table.Details.TableRows.Count)
                return;
            // Add row to the table rows layout depends on the header or not.
            if (!table.Details.TableRows.Contains(row) && !table.Header.TableRows.Contains(row))
                table.Details.TableRows.Add(row);
            // In single-row mode, with one header row and one detail row already attached, a cell
            // at RowIndex 2 gives 2 - 1 = 1 ≥ 1 and was dropped above, while RowIndex 1 gives 0
            // and is kept; row spans are also forced to 1 so cells cannot reach into dropped rows.
            var reportCell = new TableCell
            {
                ColSpan = cell.ColumnSpan,
                RowSpan = tableAsSingleRow ? 1 : cell.RowSpan
            };
            reportCell.ReportItems.Add(item);
            // Cells are appended in visiting order, so a cell's position in the row follows
            // ColumnIndex order rather than being placed by index.
            row.TableCells.Add(reportCell);
        }

        private void AddTableColumns(IList<TableColumn> tableColumns, float[] colWidths)
        {
            // One column is added per normalized width, scaled and converted using the horizontal
            // DPI.
            for (var i = 0; i < colWidths.Length; i++)
            {
                tableColumns.Add(new TableColumn { Width = Length.FromTwips(PixelsToTwips(colWidths[i] * ScaleFactor, DpiX)) });
            }
        }

        private void SetHeight(Table table, Dictionary<int, TableRow> rowMap, float[] rowHeights)
        {
            for (int i = 0; i < rowHeights.Length; i++)
            {
                // Every index has a row because rowMap was built from the same array, so heights
                // are also set on rows that were never attached.
                if(rowMap.TryGetValue(i, out var currentRow))
                    currentRow.Height = Length.FromTwips(PixelsToTwips(rowHeights[i] * ScaleFactor, DpiY));
            }
            // Only rows attached to Header or Details are summed, so rows dropped in single-row
            // mode do not add to the height.
            var height = Length.Zero;
            foreach (var header in table.Header.TableRows) height += header.Height;
            foreach (var row in table.Details.TableRows) height += row.Height;
            table.Height = height;
            // This replaces the fixed height taken from the table polygon in CreateTable.
            table.FixedHeight = height;
        }
    }
}

/*
 * Edits the table's cell structure and implements the grid-adapter side of the designer. Column
 * insertion and removal walk a row-by-column matrix from GetMatrix, in which a null entry is
 * treated as covered by a cell that starts further left. From that matrix they either change a
 * merged cell's ColSpan or insert or remove TableCell objects row by row. New cells always get a
 * default TextBox that is registered with the designer host. Clearing, cutting and copying cells
 * rebuild the affected row and column components. The IGridAdapter members report UI context and
 * selection and resize rows and columns, keeping the cached _rowHeights and _columnWidths lists in
 * step with the model.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Gauge;
using GrapeCity.ActiveReports.Design.DdrDesigner.Embedded;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Serializers.JsonConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls.ReportController;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter,
        IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        // Adds a cell in rows after the cell of the current column
        private void AddCellToRows(TableRowCollection rows, int columnIndex)
        {
            // Nothing to do when there are no rows; the matrix is built one column narrower than
            // ReportItem.TableColumns currently holds.
            if (rows == null || rows.Count == 0) return;
            int columnsCount = ReportItem.TableColumns.Count - 1;
            var matrix = GetMatrix(rows, columnsCount);
            for (int rIndex = 0; rIndex < rows.Count; rIndex++)
            {
                // Inserting at the last index appends a default cell to every row without looking
                // at spans.
                if (columnIndex == columnsCount)
                {
                    rows[rIndex].TableCells.Add(CreateDefaultCell());
                    continue;
                }
                if (columnIndex == 0)
                {
                    rows[rIndex].TableCells.Insert(0, CreateDefaultCell());
                    continue;
                }
                // A null entry means another cell covers this position, so walk left to the cell
                // that owns it.
                var curCell = matrix[rIndex, columnIndex];
                var colIndex = columnIndex;
                if (curCell == null)
                {
                    while (colIndex != 0 && matrix[rIndex, colIndex] == null) colIndex--;
                    curCell = matrix[rIndex, colIndex];
                }
                // A merged cell that starts left of the insertion point just grows to cover the
                // new column. For example, a cell at column 1 with ColSpan 3 and an insert at
                // column 2 gives ColSpan 4, and no TableCell is added for that row.
                if (curCell.ColSpan > 1 && colIndex != columnIndex)
                {
                    curCell.ColSpan++;
                }
                else
                {
                    // Otherwise, every row the cell spans downward needs its own new cell. It goes
                    // before the next cell that starts at or after columnIndex, or at the end of
                    // the row if none starts before the last column.
                    for (int rowCellIndex = 0; rowCellIndex < curCell.RowSpan; rowCellIndex++)
                    {
                        colIndex = columnIndex;
                        while (colIndex != columnsCount && matrix[rIndex + rowCellIndex, colIndex] == null) colIndex++;
                        if (colIndex == columnsCount) rows[rIndex + rowCellIndex].TableCells.Add(CreateDefaultCell());
                        else
                        {
                            var curTableCell = matrix[rIndex + rowCellIndex, colIndex];
                            int cellIndex = rows[rIndex + rowCellIndex].TableCells.IndexOf(curTableCell);
                            rows[rIndex + rowCellIndex].TableCells.Insert(cellIndex, CreateDefaultCell());
                        }
                    }
                }
                // Rows covered by this cell's RowSpan were handled above, so skip them. With
                // RowSpan 2 at row 0, the next row processed is row 2.
                rIndex += curCell.RowSpan - 1;
            }
        }

        // Removes the cell from rows of the current column
        private void RemoveCellFromRows(TableRowCollection rows, int columnIndex)
        {
            if (rows == null || rows.Count == 0) return;
            // The matrix here is built with TableColumns.Count + 1 columns.
            int columnsCount = ReportItem.TableColumns.Count + 1;
            var matrix = GetMatrix(rows, columnsCount);
            for (int rIndex = 0; rIndex < rows.Count; rIndex++)
            {
                var curCell = matrix[rIndex, columnIndex];
                if (curCell == null)
                {
                    int colIndex = columnIndex;
                    while (matrix[rIndex, colIndex] == null) colIndex--;
                    curCell = matrix[rIndex, colIndex];
                }
                // A merged cell only loses one column of span; a single-column cell is removed
                // along with the designer components of its first report item.
                if (curCell.ColSpan > 1)
                {
                    curCell.ColSpan -= 1;
                }
                else
                {
                    rows[rIndex].TableCells.Remove(curCell);
                    this.GetDesignerHost().DestroyRecursively(curCell.ReportItems[0], null);
                }
                // Skip the rows the processed cell spans, as in AddCellToRows.
                rIndex += curCell.RowSpan - 1;
            }
        }

        // Creates the clone of the table cell having the same settings
        private TableCell CloneCell(TableCell cell)
        {
            // Only the style of the first report item is cloned; the new cell gets a fresh
            // TextBox, not the original content.
            return CreateDefaultCell(DesignerHelper.Clone(cell.ReportItems[0].Style) as Style);
        }

        // force destroying of components on undeed cells
        private void DestroyRowCells(PageReportModel.TableRow row)
        {
            // Only each cell's first report item is destroyed, and empty cells are skipped.
            var dh = this.GetDesignerHost();
            foreach (var cell in row.TableCells)
            {
                if (cell.ReportItems.Count > 0) dh.DestroyRecursively(cell.ReportItems[0], null);
            }
        }

        // Creates the default cell.
        private TableCell CreateDefaultCell(Style style = null)
        {
            // Every default cell holds exactly one report item, a TextBox built by
            // CreateDefaultCellItem.
            var cell = new TableCell();
            cell.ReportItems.Add(CreateDefaultCellItem(style));
            return cell;
        }

        /// <summary>
        /// Returns null when there is no designer host, so no component is created or sited.
        /// </summary>
        private ReportItem CreateDefaultCellItem(Style style = null)
        {
            var dh = this.GetDesignerHost();
            if (dh == null) return null;

            var txt = new PageReportModel.TextBox();
            if (style != null)
                txt.Style = style;
            // The TextBox sits at the cell's origin, since its position is relative to the cell.
            txt.Top = txt.Left = DesignerCultureService.ZeroLength;
            // Adding the TextBox to the host container gives it a site and a designer, so this
            // comes before GetDesigner and InitializeComponentDefaults. Setting LayerName puts it
            // on this table's layer.
            dh.Container.Add(txt);
            txt.LayerName = LayerName;
            if (dh.GetDesigner(txt) is ReportItemDesigner designer) designer.InitializeComponentDefaults();
            return txt;
        }

        // Removes the content of the cell with specified coordinates
        private void DeleteCellContent(GridCell cellIndexes)
        {
            // The cell is looked up by the selected cell's first row and column in a matrix built
            // from the current row components; a covered or empty position leaves everything
            // unchanged.
            var cell = GetMatrix(tableRows.Select(f => f.Row).ToList(), tableColumns.Length)[cellIndexes.FirstRow, cellIndexes.FirstColumn];
            if (cell == null) return;
            // The old control is taken off the surface and its component tree destroyed before the
            // model cell is emptied.
            Controls.Remove(cellIndexes.Designer);
            var dh = this.GetDesignerHost();
            var designedComponent = cellIndexes.Designer.Component as ReportItem;
            dh.DestroyRecursively(designedComponent, null);
            cell.ReportItems.Clear();
            var newCell = CreateDefaultCellItem();
            cellIndexes.Designer = dh.GetDesigner(newCell) as ReportItemDesigner;
            // The new item's designer inherits the cell's AutoMergeMode through a shadow property
            // read from a TableCellDesigner over the same cell.
            if (cellIndexes.Designer != null)
                cellIndexes.Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(cell).AutoMergeProperty;
            cell.ReportItems.Add(newCell);
            Controls.Add(cellIndexes.Designer);
            // The row and column components are rebuilt after the content swap so they reflect the
            // new cell item.
            ReinitializeRowAndColumn(cellIndexes);
        }

        // Serializes the cell to clipboard
        private bool SerializeSelected(bool withDelete)
        {
            // Returns false when nothing is selected or no selected cell has a ReportItem, and
            // leaves the clipboard untouched in that case.
            var selection = ((IGridAdapter)this).GetSelection();
            if (selection.Cells == null || selection.Cells.Length == 0) return false;
            var items = new SerializedReportItemCollection();
            foreach (GridCell cell in selection.Cells)
            {
                if (cell.Designer != null)
                {
                    var repItem = cell.Designer.Component as ReportItem;
                    if (repItem != null)
                    {
                        // Each item is serialized before any deletion, so a cut still copies the
                        // original content.
                        var serializedItem = new SerializedReportItem(repItem);
                        items.Add(serializedItem);

                        if (repItem == this.SelectionService.PrimarySelection)
                            items.PrimarySelection = serializedItem;

                        // With withDelete set, this acts as a cut: each copied cell is replaced by
                        // a default TextBox.
                        if (withDelete) this.DeleteCellContent(cell);
                    }
                }
            }
            if (items.Count == 0) return false;
            Clipboard.SetDataObject(items);
            return true;
        }

        /// <summary>
        /// Gets the first cell which starts at the specified row.
        /// </summary>
        private GridCell GetFirstRowCell(int rowIndex)
        {
            // Returns the first matching cell in the enumeration order of cells, or null when no
            // cell starts at that row.
            return cells.Cast<GridCell>().FirstOrDefault(c => c.FirstRow == rowIndex);
        }

        private GridCell GetFirstColumnCell(int columnIndex)
        {
            // Matches on column range rather than start column, so a merged cell counts for every
            // column it covers.
            return cells.Cast<GridCell>().FirstOrDefault(c => (c.FirstColumn <= columnIndex && c.LastColumn >= columnIndex));
        }

        /// <summary>
        /// Replaces the TableColumn and TableRow components at the cell's first column and row with
        /// new ones. Each keeps the same site name and model object, and indexes outside the arrays
        /// are skipped. All needed values are read before DestroyComponent runs.
        /// </summary>
        private void ReinitializeRowAndColumn(GridCell selectedcells)
        {
            var host = GetDesignerHost();
            if (selectedcells == null || host == null) return;

            if (selectedcells.FirstColumn >= 0)
            {
                if (selectedcells.FirstColumn < tableColumns.Length)
                {
                    var column = tableColumns[selectedcells.FirstColumn].Column;
                    var name = tableColumns[selectedcells.FirstColumn].Site.Name;
                    host.DestroyComponent(tableColumns[selectedcells.FirstColumn]);
                    tableColumns[selectedcells.FirstColumn] = host.CreateComponent(typeof(TableColumn), name) as TableColumn;
                    tableColumns[selectedcells.FirstColumn].Initialize(ReportItem, column);
                }
            }

            if (selectedcells.FirstRow >= 0 && selectedcells.FirstRow < tableRows.Length)
            {
                var row = tableRows[selectedcells.FirstRow].Row;
                var groupNumber = tableRows[selectedcells.FirstRow].GroupNumber;
                var section = tableRows[selectedcells.FirstRow].TableSection;
                var grouping = tableRows[selectedcells.FirstRow].Grouping;
                var name = tableRows[selectedcells.FirstRow].Site.Name;
                host.DestroyComponent(tableRows[selectedcells.FirstRow]);
                tableRows[selectedcells.FirstRow] = host.CreateComponent(typeof(TableRow), name) as TableRow;
                tableRows[selectedcells.FirstRow].Initialize(this, row, section, grouping, groupNumber, selectedcells.FirstRow);
            }
        }

        #region IGridAdapter members

        /// <summary>
        /// Checks run in a fixed order: an empty selection gives the table context, then a selected
        /// row, then a selected column, then the cell contexts.
        /// </summary>
        Guid IGridAdapter.GetUIContext()
        {
            var sel = ((IGridAdapter)this).GetSelection();
            if (sel.IsEmpty) return DesignUIContexts.TableUIContext;
            if (SelectionService.PrimarySelection is TableRow)
                return DesignUIContexts.TableRowUIContext;
            if (SelectionService.PrimarySelection is TableColumn)
                return DesignUIContexts.TableColumnUIContext;
            // The selection counts as merged if any selected cell covers more than one row or
            // column.
            bool isMerged = false;
            foreach (GridCell cell in sel.Cells)
            {
                if (cell.FirstColumn != cell.LastColumn || cell.FirstRow != cell.LastRow)
                {
                    isMerged = true;
                    break;
                }
            }

            // Any primary selection other than a TextItem or CustomReportItem is treated as a
            // container cell.
            var isContainer = !(SelectionService.PrimarySelection is TextItem || SelectionService.PrimarySelection is CustomReportItem);
            if (isMerged)
                return isContainer ? DesignUIContexts.MergedContainerTableCellUIContext : DesignUIContexts.MergedTableCellUIContext;
            else
                return isContainer ? DesignUIContexts.ContainerTableCellUIContext : DesignUIContexts.TableCellUIContext;
        }

        /// <summary>
        /// Collects selected cells, column indexes and row indexes by asking the selection service
        /// about each component. The data-region list stays null unless the report is an FPL
        /// report.
        /// </summary>
        GridSelection IGridAdapter.GetSelection()
        {
            var selectedCells = new List<GridCell>();
            foreach (GridCell cell in ((IGridAdapter)this).Cells)
            {
                if (cell == null || cell.Designer == null || cell.Designer.Component == null || !SelectionService.GetComponentSelected(cell.Designer.Component))
                    continue;
                selectedCells.Add(cell);
            }

            var selectedColumns = new List<int>();
            for (int i = 0; i < ((IGridAdapter)this).ColumnWidths.Count; i++)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForColumn(i)))
                    selectedColumns.Add(i);
            }

            var selectedRows = new List<int>();
            for (int i = 0; i < ((IGridAdapter)this).RowHeights.Count; i++)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForRow(i)))
                    selectedRows.Add(i);
            }

            List<GridCell> dataRegions = null;
            if (Component.IsFplReport())
            {
                // Expands selected columns and rows into their cells; selecting column 1 of a
                // three-row table gives the non-null cells at (0,1), (1,1) and (2,1).
                dataRegions = selectedColumns.Cast<int>().SelectMany(column =>
                    tableRows.Cast<TableRow>().Select((row, index) => cells.GetCell(index, column))
                    .Where(cell => cell != null))
                    .Concat(selectedRows.Cast<int>().SelectMany(row =>
                        tableColumns.Cast<TableColumn>().Select((col, index) => cells.GetCell(row, index))
                        .Where(cell => cell != null))).ToList();

                var result = new List<GridCell>(selectedCells);
                result.AddRange(dataRegions);
                // Adds the directly selected cells, removes duplicates and keeps only cells whose
                // designer's item is a data region.
                dataRegions = result.Distinct().Where(a => a.Designer.ReportItem.IsDataRegionEx()).ToList();
            }

            return new GridSelection(selectedCells, selectedRows, selectedColumns, dataRegions);
        }

        /// <summary>
        /// Does nothing for a null or empty index collection.
        /// </summary>
        void IGridAdapter.IncreaseRowsHeight(System.Collections.ICollection rowIndices, PageReportModel.Length delta, PageReportModel.Length minimalHeight)
        {
            if (rowIndices == null || rowIndices.Count == 0) return;
            if (IsParentGrid && _columnWidths != null)
            {
                Func<int, GridRowColumn> selector = (n) => (((IGridAdapter)this).GetComponentForRow(n) is TableRow ri ? (GridRowColumn)ri : null);
                Func<GridRowColumn, Length> sizeSelector = (p) => (p is TableRow ? ((TableRow)p).Height : Length.Empty);
                // The height floor is the larger of minimalHeight and the grid's minimum cell
                // height.
                Length height = minimalHeight > DesignerCultureService.GridUIMinCellSize.Height ? minimalHeight : DesignerCultureService.GridUIMinCellSize.Height;
                var firstRow = rowIndices.Cast<int>().Min();
                var lastRow = rowIndices.Cast<int>().Max();
                // If any index is beyond the cached row heights, no row is resized.
                if (lastRow >= _rowHeights.Count) return;// if any row is out of range - skip changing
                // Shrinking a range that ends at the last row but does not start at row 0 takes
                // the first path. Otherwise the resize happens only when the range ends before the
                // last row. With four rows, shrinking {2,3} resizes, while growing {2,3} changes
                // nothing.
                if (lastRow == _rowHeights.Count - 1 && firstRow > 0 && delta.ToTwips() < 0)
                    DesignerHelper.ResizeColumnsRowsSet(rowIndices, delta, minimalHeight, height, true, selector, sizeSelector,
                        this.IncreaseRowHeightInternal);
                else
                {
                    if (lastRow < _rowHeights.Count - 1)
                        DesignerHelper.ResizeColumnsRowsSet(rowIndices, delta, minimalHeight, height, false, selector, sizeSelector,
                            this.IncreaseRowHeightInternal);
                }

            }
            else
            {
                // Outside the parent-grid case, each row is resized alone, with its own minimum
                // height taking over when it is the larger.
                foreach (int rowIndex in rowIndices)
                {
                    var row = ((IGridAdapter)this).GetComponentForRow(rowIndex) as TableRow;
                    // The first index that is not a TableRow ends the whole method, so the rows
                    // after it keep their height.
                    if (row == null) return;
                    Length minHeight = row.GetMinHeight();
                    IncreaseRowHeightInternal(rowIndex, delta, minHeight > minimalHeight ? minHeight : minimalHeight);
                }
            }
        }
        /// <summary>
        /// Clamps the new height to the floor. If the floor is 0.25in, a 0.5in row with delta
        /// -0.4in becomes 0.25in. The cache takes the value read back from row.Height.
        /// </summary>
        private void IncreaseRowHeightInternal(int rowIndex, Length delta, Length minimalHeight)
        {
            var row = ((IGridAdapter)this).GetComponentForRow(rowIndex) as TableRow;
            if (row == null) return;
            Length height = minimalHeight > DesignerCultureService.GridUIMinCellSize.Height ? minimalHeight : DesignerCultureService.GridUIMinCellSize.Height;
            var newHeight = row.Height + delta;
            row.SetHeight(newHeight < height ? height : newHeight);
            if (_rowHeights != null && rowIndex >= 0 && rowIndex < _rowHeights.Count)
                _rowHeights[rowIndex] = row.Height;
        }

        /// <summary>
        /// Works like IncreaseRowHeightInternal but for widths, keeping _columnWidths in step with
        /// the column.
        /// </summary>
        private void IncreaseColumnsWidthInternal(int columnIndex, Length delta, Length minimalWidth)
        {
            var col = ((IGridAdapter)this).GetComponentForColumn(columnIndex) as TableColumn;
            if (col == null) return;
            Length width = minimalWidth > DesignerCultureService.GridUIMinCellSize.Width ? minimalWidth : DesignerCultureService.GridUIMinCellSize.Width;
            var newWidth = col.Width + delta;
            col.SetWidth(newWidth < width ? width : newWidth);

            if (_columnWidths != null && columnIndex >= 0 && columnIndex < _columnWidths.Count)
                _columnWidths[columnIndex] = col.Width;
        }
        #endregion
    }
}

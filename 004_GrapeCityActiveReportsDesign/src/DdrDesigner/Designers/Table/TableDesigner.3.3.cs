/*
 * Part of the table designer that edits the table's cell layout, handles copy and cut of cell
 * contents, builds the current grid selection and resizes rows and columns. AddCellToRows and
 * RemoveCellFromRows read an occupancy matrix from GetMatrix, in which a null entry stands for a
 * position covered by a cell that starts further left. They then grow or shrink column spans, or
 * insert or remove model cells. New cells always get a fresh text box from CreateDefaultCellItem,
 * registered with the designer host. GetSelection turns SelectionService state into grid cells and
 * row and column indexes, which GetUIContext and SerializeSelected use. The resize methods clamp
 * sizes to a minimum and mirror each new value into the cached _rowHeights and _columnWidths
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// Defines designer for <see cref="PageReportModel.Table"/> report item.
    /// </summary>
    [ToolboxItem(false)]
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Adds cells to the rows in the collection.
        /// </summary>
        /// <param name="rows">The collection of rows to add cells to.</param>
        /// <param name="columnIndex">The index of a cell in the row (column index). A new cell will be added on the right side of the cell with the specified index.</param>
        private void AddCellToRows(TableRowCollection rows, int columnIndex)
        {
            if (rows == null || rows.Count == 0)
            {
                return;
            }
            // Despite its name, this holds the index of the last column, not the number of
            // columns. A new cell at that index is appended, and one at index 0 is prepended, so
            // neither case needs the matrix.
            int columnCount = ReportItem.TableColumns.Count - 1;
            var localMatrix = GetMatrix(rows, columnCount);
            for (int i = 0; i < rows.Count; i += 1)
            {
                if (columnIndex == columnCount)
                {
                    rows[i].TableCells.Add(CreateDefaultCell());
                }
                else if (columnIndex == 0)
                {
                    rows[i].TableCells.Insert(0, CreateDefaultCell());
                }
                else
                {
                    // The matrix is indexed [row, column]. A null here means the position is
                    // covered by a cell spanning from the left, so the loop below walks left to
                    // the cell that owns it.
                    TableCell cell = localMatrix[i, columnIndex];
                    int index = columnIndex;
                    if (cell == null)
                    {
                        while (index != 0 && localMatrix[i, index] == null)
                        {
                            --index;
                        }

                        cell = localMatrix[i, index];
                    }

                    // Only a cell that starts left of columnIndex and spans across it is widened.
                    // For example, cell A at columns 0–1 (ColSpan 2) with columnIndex 1 finds null
                    // at [i,1], walks back to index 0 and becomes ColSpan 3. A cell found directly
                    // at columnIndex gets a new sibling instead, even if it spans several columns.
                    if (cell.ColSpan > 1 && index != columnIndex)
                    {
                        cell.ColSpan++;
                    }
                    else
                    {
                        // A new cell is inserted into every row the found cell covers vertically,
                        // so rows merged by RowSpan keep the same number of positions.
                        for (int j = 0; j < cell.RowSpan; j++)
                        {
                            index = columnIndex;
                            // Looks right from columnIndex for the next cell that starts in this
                            // row. The new cell is inserted before that cell's position in the
                            // row's TableCells collection, because collection indexes skip covered
                            // positions and differ from column indexes.
                            while (index != columnCount && localMatrix[i + j, index] == null)
                            {
                                ++index;
                            }

                            if (index == columnCount)
                            {
                                rows[i + j].TableCells.Add(CreateDefaultCell());
                            }
                            else
                            {
                                TableCell nextCell = localMatrix[i + j, index];
                                int collectionIndex = rows[i + j].TableCells.IndexOf(nextCell);
                                rows[i + j].TableCells.Insert(collectionIndex, CreateDefaultCell());
                            }
                        }
                    }

                    // Skips the rows already handled through the cell's RowSpan. The append and
                    // prepend branches do not skip, so there every row gets its own cell.
                    i += cell.RowSpan - 1;
                }
            }
        }

        /// <summary>
        /// Removes cells from the rows in the collection.
        /// </summary>
        /// <param name="rows">The collection of rows to remove cells from.</param>
        /// <param name="columnIndex">The index of a cell in the row (column index) to remove.</param>
        private void RemoveCellFromRows(TableRowCollection rows, int columnIndex)
        {
            if (rows == null || rows.Count == 0)
            {
                return;
            }

            // This value is only the matrix width passed to GetMatrix; the loop never compares
            // column indexes against it.
            int columnCount = ReportItem.TableColumns.Count + 1;
            var localMatrix = GetMatrix(rows, columnCount);

            for (int i = 0; i < rows.Count; i += 1)
            {
                TableCell cell = localMatrix[i, columnIndex];
                if (cell == null)
                {
                    int prevColumnIndex = columnIndex;

                    // Walks left from columnIndex to the cell whose span covers the removed
                    // column. This assumes some cell to the left starts in this row.
                    while (localMatrix[i, prevColumnIndex] == null)
                    {
                        --prevColumnIndex;
                    }

                    cell = localMatrix[i, prevColumnIndex];
                }

                // A spanning cell just loses one column of width, and its content survives. Only a
                // single-column cell is removed from the row, and its first report item is
                // destroyed through the designer host.
                if (cell.ColSpan > 1)
                {
                    cell.ColSpan--;
                }
                else
                {
                    rows[i].TableCells.Remove(cell);
                    DesignerUtilities.DestroyRecursively(GetDesignerHost(), cell.ReportItems[0], null, true);
                }

                // Skips the rows covered by the cell's RowSpan, since shrinking or removing the
                // cell already accounts for them.
                i += cell.RowSpan - 1;
            }
        }

        /// <summary>
        /// Copies only the style of the cell's first report item onto a new default text box cell;
        /// the value and any other items are not copied.
        /// </summary>
        private TableCell CloneCell(TableCell cell)
        {
            return CreateDefaultCell(DesignerUtilities.Clone(cell.ReportItems[0].Style) as Style);
        }

        /// <summary>
        /// Destroys all items in table cells in the row.
        /// </summary>
        /// <param name="row">Row which cells are destroyed.</param>
        private void DestroyRowCells(TableRow row)
        {
            IDesignerHost host = GetDesignerHost();
            // Only the first report item of each cell is destroyed, and cells without items are
            // skipped. The TableCell objects themselves stay in the row.
            foreach (TableCell cell in row.TableCells)
            {
                if (cell.ReportItems.Count > 0)
                {
                    DesignerUtilities.DestroyRecursively(host, cell.ReportItems[0], null, true);
                }
            }
        }

        /// <summary>
        /// Creates default table cell.
        /// </summary>
        /// <param name="style">The style to set for newly created cell.</param>
        /// <returns>New instance of <see cref="PageReportModel.TableCell"/>.</returns>
        private TableCell CreateDefaultCell(Style style = null)
        {
            // The cell holds exactly one item, produced by CreateDefaultCellItem, which is null
            // when no designer host is available.
            var cell = new TableCell();
            cell.ReportItems.Add(CreateDefaultCellItem(style));
            return cell;
        }

        /// <summary>
        /// Creates default table cell content.
        /// </summary>
        /// <param name="style">The style to set for newly created cell.</param>
        /// <returns>The reportitem for <see cref="PageReportModel.TableCell"/>.</returns>
        private ReportItem CreateDefaultCellItem(Style style = null)
        {
            IDesignerHost host = GetDesignerHost();
            if (host == null)
            {
                return null;
            }
            TextBox reportItem = new TextBox();
            if (style != null) { reportItem.Style = style; }
            // The item is placed at zero offset because it fills the cell rather than being
            // positioned inside it.
            reportItem.Top = reportItem.Left = DesignerCultureService.ZeroLength;
            // Adding the item to the host container gives it a site, so that GetDesigner below can
            // return its designer. The layer name is copied from the table, so the cell content
            // lives on the same layer.
            host.Container.Add(reportItem);
            reportItem.LayerName = LayerName;
            if (host.GetDesigner(reportItem) is ReportItemDesigner itemDesigner)
            {
                itemDesigner.InitializeComponentDefaults();
            }

            return reportItem;
        }

        /// <summary>
        /// Delete cell content.
        /// </summary>
        /// <param name="cellWithLocation">Cell.</param>
        private void DeleteCellContent(GridCell cellWithLocation)
        {
            // Resolves the model cell from the designer-side rows and column count at the grid
            // cell's top-left position. Returns early when that position has no starting cell.
            TableCell cell = GetMatrix(tableRows.Select(f => f.Row).ToList(), tableColumns.Length)[cellWithLocation.FirstRow, cellWithLocation.FirstColumn];
            if (cell == null)
            {
                return;
            }

            // The designer control is taken off the table first, then the old item is destroyed
            // and the model cell is emptied before the replacement text box is added. The control
            // for the new designer is added back last.
            Controls.Remove(cellWithLocation.Designer);
            IDesignerHost host = GetDesignerHost();
            ReportItem oldItem = cellWithLocation.Designer.Component as ReportItem;
            DesignerUtilities.DestroyRecursively(host, oldItem, null, true);
            cell.ReportItems.Clear();
            ReportItem reportItem = CreateDefaultCellItem();
            cellWithLocation.Designer = host.GetDesigner((IComponent)reportItem) as ReportItemDesigner;
            if (cellWithLocation.Designer != null)
            {
                // The new designer's AutoMergeMode shadow property is taken from a
                // TableCellDesigner wrapper for the same model cell, so the cell-level merge
                // setting keeps working on the replacement item.
                cellWithLocation.Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(cell).AutoMergeProperty;
            }

            cell.ReportItems.Add(reportItem);
            Controls.Add(cellWithLocation.Designer);
            // Rebuilds the row and column components for this cell's position so they are bound to
            // the changed content.
            ReinitializeRowAndColumn(cellWithLocation);
        }

        private bool SerializeSelected(bool cut)
        {
            // Only individually selected cells are serialized; rows or columns selected as a whole
            // contribute nothing unless their cells are also selected.
            var buffer = ((IGridAdapter)this).GetSelection();
            if (buffer.Cells == null || buffer.Cells.Length == 0)
            {
                return false;
            }

            SerializedReportItemCollection reportItemCollection = new SerializedReportItemCollection();

            foreach (var cell in buffer.Cells)
            {
                if (cell.Designer != null)
                {
                    if (cell.Designer.Component is ReportItem component)
                    {
                        var serializedReportItem = new SerializedReportItem(component, null);
                        reportItemCollection.Add(serializedReportItem);
                        // Records which serialized item matches the primary selection, so the
                        // collection keeps the primary selection for a later paste.
                        if (component == SelectionService.PrimarySelection)
                        {
                            reportItemCollection.PrimarySelection = serializedReportItem;
                        }

                        if (cut)
                        {
                            // On cut, each cell is emptied right after its item is serialized,
                            // replacing the content with a default text box.
                            DeleteCellContent(cell);
                        }
                    }
                }
            }

            if (reportItemCollection.Count == 0)
            {
                return false;
            }

            // The second argument is false, so the clipboard data is not kept after the
            // application exits. The method returns true only when at least one report item was
            // serialized.
            Clipboard.SetDataObject(reportItemCollection, false);
            return true;
        }

        /// <summary>
        /// Gets first row cell by a row index.
        /// </summary>
        /// <param name="rowIndex">The index of a row to find cell in.</param>
        /// <returns>First cell from the <paramref name="rowIndex"/> row.</returns>
        private GridCell GetFirstRowCell(int rowIndex)
        {
            // Matches only cells that start in the given row. If every position in that row is
            // covered by a RowSpan from above, the result is null.
            return cells.Cast<GridCell>().FirstOrDefault(f => f.FirstRow == rowIndex);
        }

        /// <summary>
        /// Gets first column cell by a column index.
        /// </summary>
        /// <param name="columnIndex">The index of a column to find cell in.</param>
        /// <returns>First cell from the <paramref name="columnIndex"/> column.</returns>
        private GridCell GetFirstColumnCell(int columnIndex)
        {
            // Matches any cell whose column range includes the index, so a merged cell spanning
            // the column counts as that column's first cell.
            return cells.Cast<GridCell>().FirstOrDefault(f => f.FirstColumn <= columnIndex && f.LastColumn >= columnIndex);
        }

        private void ReinitializeRowAndColumn(GridCell tag)
        {
            IDesignerHost host = GetDesignerHost();

            if (tag == null || host == null)
            {
                return;
            }

            if (tag.FirstColumn >= 0)
            {
                if (tag.FirstColumn < tableColumns.Length)
                {
                    // The model column and site name are read before the component is destroyed.
                    // They are used to create a replacement TableColumn component with the same
                    // name, bound to the same model column.
                    var cloneColumn = tableColumns[tag.FirstColumn].Column;
                    var name = tableColumns[tag.FirstColumn].Site.Name;

                    host.DestroyComponent(tableColumns[tag.FirstColumn]);

                    tableColumns[tag.FirstColumn] =
                        host.CreateComponent(typeof(TableColumn), name) as TableColumn;
                    tableColumns[tag.FirstColumn].Initialize(ReportItem, cloneColumn);
                }
            }

            if (tag.FirstRow >= 0 && tag.FirstRow < tableRows.Length)
            {
                // Besides the model row and name, the section, grouping and group number are
                // captured before destruction, because the new TableRow component is initialized
                // with them and with the row index.
                var cloneRow = tableRows[tag.FirstRow].Row;
                int groupNumber = tableRows[tag.FirstRow].GroupNumber;
                TableSection tableSection = tableRows[tag.FirstRow].TableSection;
                Grouping grouping = tableRows[tag.FirstRow].Grouping;
                var name = tableRows[tag.FirstRow].Site.Name;

                host.DestroyComponent(tableRows[tag.FirstRow]);
                tableRows[tag.FirstRow] = host.CreateComponent(typeof(TableRow), name) as TableRow;
                tableRows[tag.FirstRow].Initialize(this, cloneRow, tableSection, grouping, groupNumber, tag.FirstRow);
            }
        }

        /// <inheritdoc cref="IGridAdapter"/>
        /// <summary>
        /// Gets the UI context for cell.
        /// </summary>
        /// <returns>UI context.</returns>
        Guid IGridAdapter.GetUIContext()
        {
            // Priority: an empty selection gives the table context. Next comes a primary selection
            // of a row or a column. Otherwise a cell context is chosen: the merged variant if any
            // selected cell spans more than one row or column, and the container variant unless
            // the primary selection is a text item or custom report item.
            var selection = ((IGridAdapter)this).GetSelection();
            if (selection.IsEmpty)
            {
                return DvChartUIContexts.TableUIContext;
            }
            else
            {
                if (SelectionService.PrimarySelection is TableRow)
                {
                    return DvChartUIContexts.TableRowUIContext;
                }
                if (SelectionService.PrimarySelection is TableColumn)
                {
                    return DvChartUIContexts.TableColumnUIContext;
                }

                var isMergedSelection = false;
                foreach (var cell in selection.Cells)
                {
                    if (cell.FirstColumn != cell.LastColumn || cell.FirstRow != cell.LastRow)
                    {
                        isMergedSelection = true;
                        break;
                    }
                }

                var isReportItemSelected = SelectionService.PrimarySelection is TextItem ||
                                           SelectionService.PrimarySelection is CustomReportItem;

                if (isMergedSelection)
                {
                    return isReportItemSelected
                        ? DvChartUIContexts.MergedTableCellUIContext
                        : DvChartUIContexts.MergedContainerTableCellUIContext;
                }
                return isReportItemSelected
                    ? DvChartUIContexts.TableCellUIContext
                    : DvChartUIContexts.ContainerTableCellUIContext;
            }
        }

        /// <summary>
        /// This method builds a GridSelection object, which represents a selection of table cells, columns and rows.
        /// </summary>
        /// <remarks>When building return value, this method takes into account current user selection of this designer.</remarks>
        GridSelection IGridAdapter.GetSelection()
        {
            var selectedCells = new List<GridCell>();
            var candidates = ((IGridAdapter)this).Cells;
            foreach (GridCell cell in candidates)
            {
                // A cell is included only when it has a designer with a component and that
                // component is selected; empty grid positions are skipped.
                if (cell == null || cell.Designer == null || cell.Designer.Component == null || !SelectionService.GetComponentSelected(cell.Designer.Component))
                {
                    continue;
                }
                selectedCells.Add(cell);
            }

            var columns = new List<int>();

            // Column and row indexes are collected by asking, for each position in the width and
            // height lists, whether the matching TableColumn or TableRow component is selected.
            for (int i = 0; i < ((IGridAdapter)this).ColumnWidths.Count; i += 1)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForColumn(i)))
                {
                    columns.Add(i);
                }
            }

            var rows = new List<int>();

            for (int i = 0; i < ((IGridAdapter)this).RowHeights.Count; i += 1)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForRow(i)))
                {
                    rows.Add(i);
                }
            }

            List<GridCell> candidatesToMerge = null;
            // Merge candidates are computed only for FPL reports and stay null otherwise. Cells
            // from selected columns and rows are added to the selected cells, duplicates are
            // dropped, and only cells whose report item counts as a data region are kept.
            if (DesignerUtilities.IsFplReport(Component))
            {
                IEnumerable<GridCell> selectedColumnCandidates = columns.SelectMany(column => tableRows.Select((TableRow row, int index) => cells.GetCell(index, column)).Where(d => d != null));
                IEnumerable<GridCell> selectedRowCandidates = rows.SelectMany(row => tableColumns.Select((TableColumn column, int index) => cells.GetCell(row, index)).Where(d => d != null));

                var combinedCandidates = new List<GridCell>(selectedCells);
                combinedCandidates.AddRange(selectedColumnCandidates);
                combinedCandidates.AddRange(selectedRowCandidates);
                candidatesToMerge = combinedCandidates.Distinct().Where(a => DesignerUtilities.IsDataRegionEx(a.Designer.ReportItem)).ToList();
            }

            return new GridSelection(selectedCells, rows, columns, candidatesToMerge);
        }

        /// <summary>
        /// Increases the height of the tableRow.
        /// </summary>
        /// <param name="rowIndex">Table row index.</param>
        /// <param name="change">Height changes.</param>
        /// <param name="minHeight">Minimum height.</param>
        private void IncreaseRowHeightInternal(int rowIndex, Length change, Length minHeight)
        {
            if (!(((IGridAdapter)this).GetComponentForRow(rowIndex) is TableRow reportItem))
            {
                return;
            }

            // The effective minimum is the larger of minHeight and the grid UI minimum cell
            // height. For example, a row 10 units high shrunk by 8 with an effective minimum of 3
            // ends at 3, not 2.
            Length minRowHeight = minHeight > DesignerCultureService.GridUIMinCellSize.Height ? minHeight : DesignerCultureService.GridUIMinCellSize.Height;
            Length newRowHeight = reportItem.Height + change;
            reportItem.SetHeight(newRowHeight < minRowHeight ? minRowHeight : newRowHeight);

            // Keeps the cached row height list in step with the model, but only for indexes inside
            // the cache.
            if (_rowHeights != null && rowIndex >= 0 && rowIndex < _rowHeights.Count)
            {
                _rowHeights[rowIndex] = reportItem.Height;
            }
        }

        /// <summary>
        /// Increases the height of the specified row.
        /// </summary>
        /// <param name="rows">The collection containing indexes of the rows to be changed.</param>
        /// <param name="change">The value of the height to be added.</param>
        /// <param name="minHeight">Minimum height.</param>
        void IGridAdapter.IncreaseRowsHeight(ICollection rows, Length change, Length minHeight)
        {
            if (rows == null || rows.Count == 0)
            {
                return;
            }

            // if this is the first nesting level, then the table/matrix can be adjusted by column/row.
            if (IsParentGrid)
            {
                // In the top-level grid, resizing goes through ResizeColumnsRowsSet, which
                // receives the row lookup, the size reader and IncreaseRowHeightInternal as
                // callbacks. Returning early here means the per-row loop below never runs for it.
                if (_columnWidths != null)
                {
                    Func<int, GridRowColumn> selector = (int index) =>
                        {
                            TableRow row = ((IGridAdapter)this).GetComponentForRow(index) as TableRow;
                            if (row == null)
                            {
                                return null;
                            }

                            return row;
                        };

                    Func<GridRowColumn, Length> sizeGetter = (GridRowColumn r) =>
                        {
                            TableRow row = r as TableRow;
                            return row == null ? Length.Empty : row.Height;
                        };

                    Length resMinHeight = minHeight > DesignerCultureService.GridUIMinCellSize.Height ? minHeight : DesignerCultureService.GridUIMinCellSize.Height;

                    var min = rows.Cast<int>().Min();
                    var max = rows.Cast<int>().Max();
                    // Indexes beyond the cached heights cancel the whole resize.
                    if (max >= _rowHeights.Count)
                    {
                        return;
                    }

                    // A selection that reaches the last row is resized only when it does not start
                    // at row 0 and the change shrinks it; that call passes true. Any other
                    // selection that includes the last row is left unchanged.
                    if (max == _rowHeights.Count - 1 && min > 0 && change.ToTwips() < 0f)
                    {
                        DesignerUtilities.ResizeColumnsRowsSet(rows, change, minHeight, resMinHeight, true, selector, sizeGetter, IncreaseRowHeightInternal);
                        return;
                    }

                    // Selections that end before the last row are resized for both growth and
                    // shrinking, with false passed instead.
                    if (max < _rowHeights.Count - 1)
                    {
                        DesignerUtilities.ResizeColumnsRowsSet(rows, change, minHeight, resMinHeight, false, selector, sizeGetter, IncreaseRowHeightInternal);
                    }

                    return;
                }
            }

            // For nested grids each row is resized on its own, using the larger of the row's own
            // minimum height and minHeight. The loop returns at the first index that does not
            // resolve to a TableRow, leaving later rows unchanged.
            foreach (var rowIndex in rows)
            {
                var reportItem = ((IGridAdapter)this).GetComponentForRow((int)rowIndex) as TableRow;
                if (reportItem == null)
                {
                    return;
                }

                var minRowHeight = reportItem.GetMinHeight();
                IncreaseRowHeightInternal((int)rowIndex, change, minRowHeight > minHeight ? minRowHeight : minHeight);
            }
        }

        /// <summary>
        /// Increases the width of the <paramref name="columnIndex"/> table column with the <paramref name="change" /> value.
        /// </summary>
        /// <param name="columnIndex">Table column index.</param>
        /// <param name="change">Width changes.</param>
        /// <param name="minWidth">Minimum width.</param>
        private void IncreaseColumnsWidthInternal(int columnIndex, Length change, Length minWidth)
        {
            if (!(((IGridAdapter)this).GetComponentForColumn(columnIndex) is TableColumn reportItem))
            {
                return;
            }

            // Same clamping as for rows: the width never drops below the larger of minWidth and
            // the grid UI minimum cell width. The cached width at this index is then refreshed
            // when it is in range.
            Length minColumnWidth = minWidth > DesignerCultureService.GridUIMinCellSize.Width ? minWidth : DesignerCultureService.GridUIMinCellSize.Width;
            Length newColumnWidth = reportItem.Width + change;
            reportItem.SetWidth(newColumnWidth < minColumnWidth ? minColumnWidth : newColumnWidth);
            if (_columnWidths != null && columnIndex >= 0 && columnIndex < _columnWidths.Count)
            {
                _columnWidths[columnIndex] = reportItem.Width;
            }
        }
    }
}

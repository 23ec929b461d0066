/*
 * Edits the cell layout of a grid view model: it inserts and removes columns and rows, sizes
 * selected columns or rows evenly, merges selected cells into one spanning cell, and splits
 * spanned cells into single cells. Each public action reads the selection from the view model and
 * then rewrites Column and Row indices, cell spans and the designer's ReportItems collection. Each
 * action then finishes with Update(true) followed by FixDesignerBounds. Merges and removals
 * collect the report items they drop and pass them to DestroyComponents before ReinitializeGrid
 * runs. The Can* methods return false for a null view model and check the selection that the
 * matching action needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Operations
{
    /// <summary>
    /// Holds no state of its own; every method works only on the GridViewModel passed in.
    /// </summary>
    internal static class GridOperations
    {
        /// <summary>
        /// Inserts a column of default width at position index. The cells in the column to its left
        /// decide what happens. For example, index 3 inspects column 2: a cell covering columns 1
        /// to 3 only gets ColSpan + 1, while a cell ending at column 2 gets a new one-column
        /// neighbour. The designer only grows by the new width, and Fit is never applied here.
        /// </summary>
        public static void AddColumn(GridViewModel viewModel, int index)
        {
            var columnWidth = viewModel.DefaultCellWidth;
            // The column whose cells are inspected. For index 0 this is column 0 itself, which is
            // the column that will be pushed to the right.
            var columnIndex = index > 0 ? index - 1 : 0;
            var targetColumn = new Column { Index = index, Width = columnWidth };
            foreach (var cell in viewModel.GetCellsPlasedInColumn(columnIndex))
            {
                // A cell that spans across the insertion point grows to cover the new column. Any
                // other cell, including one whose edge is at the insertion point, gets a new
                // one-column cell with the same row span placed next to it.
                if ((index > 0 && cell.EndColumnIndex > columnIndex) ||
                    (index == 0 && cell.StartColumnIndex < columnIndex))
                {
                    cell.ColSpan++;
                    continue;
                }
                // The new cell copies the neighbour's Row and RowSpan, so the new column has no
                // gaps beside multi-row cells.
                viewModel.AddCell(1, cell.RowSpan, cell.Row, targetColumn);
            }
            // Renumbering runs before the Insert, so targetColumn is not in Columns yet and keeps
            // Index = index while every column at or after it moves up by one.
            foreach (var column in viewModel.Columns)
            {
                if (column.Index >= index)
                    column.Index++;
            }
            // Inserting at list position index keeps Columns ordered by Index, which other code
            // relies on when it reads viewModel.Columns[i] by index.
            viewModel.Columns.Insert(index, targetColumn);
            viewModel.Designer.SetWidth(viewModel.Designer.ComponentWidth + columnWidth);
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Inserts one column beside the selection. Left places it at the lowest selected index;
        /// Right places it just after the highest. For example, with columns 2 and 4 selected and
        /// Right, resultColumnIndex is 4 and index becomes 5. Cells in column 4 that extend past it
        /// widen, and the others get a one-column cell in column 5. Min and Max throw on an empty
        /// selection, so at least one column or cell must be selected.
        /// </summary>
        public static void AddColumn(GridViewModel viewModel, ColumnPosition position)
        {
            var columnWidth = viewModel.DefaultCellWidth;
            var columns = GetSelectedColumns(viewModel);
            var index = position == ColumnPosition.Left ?
                columns.Min(c => c.Index) : columns.Max(c => c.Index);
            var resultColumnIndex = index;
            if (position == ColumnPosition.Right)
                index++;
            var targetColumn = new Column { Index = index, Width = columnWidth };
            foreach (var cell in viewModel.GetCellsPlasedInColumn(resultColumnIndex))
            {
                // For Left, only cells that start before resultColumnIndex cross the insertion
                // point and grow. A cell anchored at that column instead gets a new neighbour
                // placed to its left.
                if ((position == ColumnPosition.Right && cell.EndColumnIndex > resultColumnIndex) ||
                    (position == ColumnPosition.Left && cell.StartColumnIndex < resultColumnIndex))
                {
                    cell.ColSpan++;
                    continue;
                }
                viewModel.AddCell(1, cell.RowSpan, cell.Row, targetColumn);
            }
            if (position == ColumnPosition.Left)
            {
                // This runs before renumbering, so the descriptor marked is the one at the
                // selected column's pre-insert index.
                KeepSelectedMember(viewModel, isColumn: true);
            }
            foreach (var column in viewModel.Columns)
            {
                if (column.Index >= index)
                    column.Index++;
            }
            viewModel.Columns.Insert(index, targetColumn);
            viewModel.Designer.SetWidth(viewModel.Designer.ComponentWidth + columnWidth);
            //we need to "fit" only nested Grid, for outer one we just resize it to fit content
            if (viewModel.Designer.IsParentGrid || ReportDesignHelpers.IsFplReport(viewModel.Designer.Component))
            {
                // The width has already grown by columnWidth, so Fit rescales every column against
                // the new designer width.
                Fit(viewModel);
            }

            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Inserts one row beside the selected rows or cells, mirroring the column insert. For
        /// example, with rows 1 to 3 selected and Above, index is 1: cells in row 1 that started
        /// higher get RowSpan + 1. The others get a one-row cell with the same ColSpan in the new
        /// row 1, and the old row 1 becomes row 2.
        /// </summary>
        public static void AddRow(GridViewModel viewModel, RowPosition position)
        {
            var rowHeight = viewModel.DefaultCellHeight;
            var rows = GetSelectedRows(viewModel);
            var index = position == RowPosition.Above ?
                rows.Min(r => r.Index) : rows.Max(r => r.Index);
            var resultRowIndex = index;
            if (position == RowPosition.Below)
                index++;
            var targetRow = new Row { Index = index, Height = rowHeight };
            foreach (var cell in viewModel.GetCellsPlasedInRow(resultRowIndex))
            {
                if ((position == RowPosition.Below && cell.EndRowIndex > resultRowIndex) ||
                    (position == RowPosition.Above && cell.StartRowIndex < resultRowIndex))
                {
                    cell.RowSpan++;
                    continue;
                }
                // The new cell copies the neighbour's Column and ColSpan, so the new row stays
                // filled beside multi-column cells.
                viewModel.AddCell(cell.ColSpan, 1, targetRow, cell.Column);
            }
            if (position == RowPosition.Above)
            {
                // This runs before indices shift, so the descriptor marked matches the lowest
                // selected row's current position.
                KeepSelectedMember(viewModel, isColumn: false);
            }

            foreach (var row in viewModel.Rows)
            {
                if (row.Index >= index)
                    row.Index++;
            }
            viewModel.Rows.Insert(index, targetRow);
            // The designer grows by exactly the new row's height before the optional Fit.
            viewModel.Designer.SetHeight(viewModel.Designer.ComponentHeight + rowHeight);
            //we need to "fit" only nested Grid, for outer one we just resize it to fit content
            if (viewModel.Designer.IsParentGrid || ReportDesignHelpers.IsFplReport(viewModel.Designer.Component))
            {
                Fit(viewModel);
            }
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Scales every column width by the ratio of designer width to the sum of column widths,
        /// and scales rows the same way, keeping each length's original unit. For example, a width
        /// of 8000 twips over columns totalling 4000 gives a ratio of 2, so a 1500-twip column
        /// becomes 3000. A ratio of 0 or exactly 1 leaves that axis unchanged.
        /// </summary>
        private static void Fit(GridViewModel viewModel)
        {
            var columnRatio = viewModel.Designer.ComponentWidth.ToTwips() / viewModel.Columns.Sum(column => column.Width.ToTwips());
            var rowRatio = viewModel.Designer.ComponentHeight.ToTwips() / viewModel.Rows.Sum(row => row.Height.ToTwips());
            if (System.Math.Abs(columnRatio) > 0 && columnRatio != 1)
            {
                foreach (var column in viewModel.Columns)
                {
                    column.Width = Length.FromTwips(column.Width.ToTwips() * columnRatio, column.Width.OriginalUnit);
                }
            }
            if (System.Math.Abs(rowRatio) > 0 && rowRatio != 1)
            {
                foreach (var row in viewModel.Rows)
                {
                    row.Height = Length.FromTwips(row.Height.ToTwips() * rowRatio, row.Height.OriginalUnit);
                }
            }
        }

        /// <summary>
        /// Sets KeepSelected on the descriptor at the lowest index in SelectedColumns (or
        /// SelectedRows), and does nothing when that collection is empty. The descriptor list is
        /// indexed by the column or row index.
        /// </summary>
        private static void KeepSelectedMember(GridViewModel viewModel, bool isColumn)
        {
            if (isColumn && !viewModel.SelectedColumns.Any() || !isColumn && !viewModel.SelectedRows.Any())
                return;
            if (isColumn)
            {
                viewModel.ColumnDescriptors[viewModel.SelectedColumns.Min(column => column.Index)].KeepSelected = true;
            }
            else
            {
                viewModel.RowDescriptors[viewModel.SelectedRows.Min(row => row.Index)].KeepSelected = true;
            }
        }

        /// <summary>
        /// Distributing needs at least two selected columns.
        /// </summary>
        public static bool CanDistributeColumns(GridViewModel viewModel)
        {
            if (viewModel == null) return false;
            return viewModel.SelectedColumns.Count > 1;
        }
        /// <summary>
        /// Distributing needs at least two selected rows.
        /// </summary>
        public static bool CanDistributeRows(GridViewModel viewModel)
        {
            if (viewModel == null) return false;
            return viewModel.SelectedRows.Count > 1;
        }
        /// <summary>
        /// Gives every selected column that CanSizeColumn accepts the same width, while keeping
        /// their combined width. At least one column must pass CanSizeColumn, because the division
        /// and Last() need a non-empty list.
        /// </summary>
        public static void DistributeColumnsEvenly(GridViewModel viewModel)
        {
            var selectedColumns = viewModel.SelectedColumns.Where(viewModel.CanSizeColumn).ToList();
            var totalWidth = selectedColumns.Sum(column => column.Width.ToTwips());
            var columnWidth = totalWidth / selectedColumns.Count;
            foreach (var column in selectedColumns)
            {
                column.Width = Length.FromTwips(columnWidth, column.Width.OriginalUnit);
            }
            // Whatever the twips round trip loses or gains against the old total goes to the last
            // column, so the sum stays equal to totalWidth.
            var delta = totalWidth - selectedColumns.Sum(column => column.Width.ToTwips());
            var lastColumn = selectedColumns.Last();
            lastColumn.Width = Length.FromTwips(lastColumn.Width.ToTwips() + delta, lastColumn.Width.OriginalUnit);
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Row counterpart of DistributeColumnsEvenly: it filters with CanSizeRow and puts any
        /// remaining difference on the last row.
        /// </summary>
        public static void DistributeRowsEvenly(GridViewModel viewModel)
        {
            var selectedRows = viewModel.SelectedRows.Where(viewModel.CanSizeRow).ToList();
            var totalHeight = selectedRows.Sum(row => row.Height.ToTwips());
            var rowHeight = totalHeight / selectedRows.Count;
            foreach (var row in selectedRows)
            {
                row.Height = Length.FromTwips(rowHeight, row.Height.OriginalUnit);
            }
            var delta = totalHeight - selectedRows.Sum(row => row.Height.ToTwips());
            var lastRow = selectedRows.Last();
            lastRow.Height = Length.FromTwips(lastRow.Height.ToTwips() + delta, lastRow.Height.OriginalUnit);
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Merging needs at least two selected cells whose spans fill their bounding rectangle with
        /// no holes. For example, cells at (0,0) and (1,1) leave two empty slots in a 2x2 box, so
        /// the result is false.
        /// </summary>
        public static bool CanMerge(GridViewModel viewModel)
        {
            if (viewModel == null)
                return false;

            if (viewModel.SelectedCells.Count < 2)
                return false;

            var range = GetCellRange(viewModel.SelectedCells);

            if (!CheckShape(range))
                return false;

            return true;
        }

        /// <summary>
        /// Marks every slot covered by a cell's row and column span in a bool matrix sized to the
        /// range, relative to the range's top-left corner, then requires every slot to be marked.
        /// For example, in a range of rows 0 to 1 and columns 2 to 3, a cell at column 3 row 0
        /// marks [0,1]. Overlapping cells mark the same slot and do not fail the check.
        /// </summary>
        private static bool CheckShape(CellRange range)
        {
            var startColumn = range.StartColumn;
            var startRow = range.StartRow;
            var columnCount = range.EndColumn - range.StartColumn;

            var matrix = new bool[range.EndRow - range.StartRow + 1, columnCount + 1];

            foreach (var cell in range.Cells)
            {
                var cellColumnIndex = cell.Column.Index - startColumn;
                var cellRowIndex = cell.Row.Index - startRow;
                for (var i = 0; i < cell.RowSpan; i++)
                {
                    for (var j = 0; j < cell.ColSpan; j++)
                    {
                        matrix[cellRowIndex + i, cellColumnIndex + j] = true;
                    }
                }
            }

            foreach (var cell in matrix)
            {
                if (!cell)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Computes the inclusive bounding box of the cells, including their spans. For example, a
        /// cell at column 1 with ColSpan 3 pushes endColumn to 3.
        /// </summary>
        private static CellRange GetCellRange(List<Cell> cells)
        {
            var startColumn = int.MaxValue;
            var startRow = int.MaxValue;
            var endColumn = int.MinValue;
            var endRow = int.MinValue;
            foreach (var cell in cells)
            {
                startColumn = cell.Column.Index < startColumn ? cell.Column.Index : startColumn;
                endColumn = cell.Column.Index + cell.ColSpan - 1 > endColumn ? cell.Column.Index + cell.ColSpan - 1 : endColumn;
                startRow = cell.Row.Index < startRow ? cell.Row.Index : startRow;
                endRow = cell.Row.Index + cell.RowSpan - 1 > endRow ? cell.Row.Index + cell.RowSpan - 1 : endRow;
            }
            // ToList gives range.Cells its own list, so Merge can remove cells from the view model
            // while it iterates over range.Cells.
            return new CellRange(startColumn, endColumn, startRow, endRow) { Cells = cells.ToList() };
        }

        /// <summary>
        /// Keeps the first selected cell and drops the rest from Cells and from the designer's
        /// ReportItems. It then moves the kept cell to the range's top-left and sizes its spans to
        /// cover the whole range; for example, columns 1 to 2 and rows 0 to 2 give ColSpan 2 and
        /// RowSpan 3. This expects a selection that CanMerge approved.
        /// </summary>
        public static void Merge(GridViewModel viewModel)
        {
            var range = GetCellRange(viewModel.SelectedCells);
            var componentsToDestroy = new List<IComponent>();
            var targetCell = range.Cells.FirstOrDefault();
            foreach (var cell in range.Cells)
            {
                if (cell == targetCell)
                    continue;
                viewModel.Cells.Remove(cell);
                viewModel.Designer.ReportItem.ReportItems.Remove(cell.ReportItem);
                componentsToDestroy.Add(cell.ReportItem);
            }

            targetCell.Column = viewModel.Columns.FirstOrDefault(column => column.Index == range.StartColumn);
            targetCell.Row = viewModel.Rows.FirstOrDefault(row => row.Index == range.StartRow);
            targetCell.RowSpan = range.EndRow - range.StartRow + 1;
            targetCell.ColSpan = range.EndColumn - range.StartColumn + 1;
            // The dropped report items are destroyed only after the model edits, and the grid is
            // reinitialized afterwards.
            viewModel.DestroyComponents(componentsToDestroy);
            viewModel.ReinitializeGrid();
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Needs at least two columns, and at least one must survive. Cell-spanned columns count
        /// too; for example, a selected cell spanning all three of three columns gives false.
        /// </summary>
        public static bool CanRemoveColumns(GridViewModel viewModel)
        {
            if (viewModel == null) return false;
            var selectedColumns = GetSelectedColumns(viewModel);

            return viewModel.Columns.Count >= 2 && selectedColumns.Count < viewModel.Columns.Count;
        }
        /// <summary>
        /// Row counterpart of CanRemoveColumns, also counting rows covered by selected cells.
        /// </summary>
        public static bool CanRemoveRows(GridViewModel viewModel)
        {
            if (viewModel == null) return false;
            var selectedRows = GetSelectedRows(viewModel);
            return viewModel.Rows.Count >= 2 && selectedRows.Count < viewModel.Rows.Count;
        }

        /// <summary>
        /// Builds the anchor matrix once and removes the selected columns from the highest index
        /// down. Columns to the left keep their indices, and their matrix positions stay valid for
        /// the next removal. Each removed width is subtracted from totalWidth through the callback.
        /// </summary>
        public static void RemoveColumns(GridViewModel viewModel)
        {
            var totalWidth = viewModel.Designer.ComponentWidth;
            var matrix = GetMatrix(viewModel.Cells, viewModel.Rows.Count, viewModel.Columns.Count);
            var columnsToRemove = GetSelectedColumns(viewModel);
            var deletedComponents = new List<IComponent>();
            foreach (var column in columnsToRemove)
            {
                deletedComponents.AddRange(
                    RemoveColumn(viewModel, matrix, column, width => totalWidth -= width)
                );
            }
            viewModel.DestroyComponents(deletedComponents);
            viewModel.ReinitializeGrid();
            // A parent grid or FPL report is refit to its current width; otherwise the designer
            // shrinks by the removed widths.
            if (viewModel.Designer.IsParentGrid || ReportDesignHelpers.IsFplReport(viewModel.Designer.Component))
            {
                Fit(viewModel);
            }
            else
            {
                viewModel.Designer.SetWidth(totalWidth);
            }
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Removes the column at list position columnIndex, using the same resizing rule as
        /// RemoveColumns.
        /// </summary>
        public static void RemoveColumn(GridViewModel viewModel, int columnIndex)
        {
            var totalWidth = viewModel.Designer.ComponentWidth;
            var matrix = GetMatrix(viewModel.Cells, viewModel.Rows.Count, viewModel.Columns.Count);
            var deletedComponents = new List<IComponent>();
            deletedComponents.AddRange(
                RemoveColumn(viewModel, matrix, viewModel.Columns[columnIndex], width => totalWidth -= width)
            );
            viewModel.DestroyComponents(deletedComponents);
            viewModel.ReinitializeGrid();
            //we need to "fit" only nested Grid, for outer one we just resize it to fit content
            if (viewModel.Designer.IsParentGrid || ReportDesignHelpers.IsFplReport(viewModel.Designer.Component))
            {
                Fit(viewModel);
            }
            else
            {
                viewModel.Designer.SetWidth(totalWidth);
            }
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Walks the rows of the removed column. A cell anchored there shifts right and shrinks if
        /// it spans further; otherwise it is deleted and its report item is queued. An empty slot
        /// means a span from the left covers it, so the scan moves leftwards in that row and
        /// shrinks the first anchor it finds. For example, removing column 2 under a cell at column
        /// 1 with ColSpan 3 leaves ColSpan 2.
        /// </summary>
        private static IEnumerable<IComponent> RemoveColumn(GridViewModel viewModel, Cell[,] matrix, Column column, Action<Length> onRemoved)
        {
            var removedComponents = new List<IComponent>();
            var rows = matrix.GetLength(0);
            for (var i = 0; i < rows; i++)
            {
                var cell = matrix[i, column.Index];
                if (cell != null)
                {
                    if (cell.ColSpan > 1)
                    {
                        // Indices are renumbered only after this loop, so Columns[Index + 1] is
                        // still the column right of the removed one.
                        cell.Column = viewModel.Columns[cell.Column.Index + 1];
                        cell.ColSpan--;
                    }
                    else
                    {
                        viewModel.Cells.Remove(cell);
                        viewModel.Designer.ReportItem.ReportItems.Remove(cell.ReportItem);
                        removedComponents.Add(cell.ReportItem);
                    }
                }
                else
                {
                    for (var j = column.Index - 1; j >= 0; j--)
                    {
                        cell = matrix[i, j];
                        if (cell != null)
                        {
                            cell.ColSpan--;
                            break;
                        }
                    }
                }

                // Rows covered by this cell's RowSpan were handled with it, so they are skipped.
                if (cell.RowSpan > 1)
                    i += cell.RowSpan - 1;
            }

            viewModel.Columns.Remove(column);
            if (viewModel.ColumnDescriptors.Count > 0)
                removedComponents.Add(viewModel.ColumnDescriptors[column.Index]);
            // column.Index itself is left unchanged, so the descriptor lookup above and later uses
            // still see its old position.
            foreach (var otherColumn in viewModel.Columns)
            {
                if (otherColumn.Index > column.Index)
                    otherColumn.Index--;
            }

            onRemoved.Invoke(column.Width);
            return removedComponents;
        }

        /// <summary>
        /// Merges the selected columns with every column covered by a selected cell, removes
        /// duplicates, and sorts the result highest index first. For example, selected column 1
        /// plus a cell at column 3 with ColSpan 2 gives 4, 3, 1. The descending order lets the
        /// removal loops delete from the right.
        /// </summary>
        private static List<Column> GetSelectedColumns(GridViewModel viewModel)
        {
            var result = viewModel.SelectedColumns;
            //Collect columns spanned by selected cells
            foreach (var cell in viewModel.SelectedCells)
            {
                for (var i = cell.StartColumnIndex; i <= cell.EndColumnIndex; i++)
                {
                    result.Add(viewModel.Columns[i]);
                }
            }
            //Distinct and sort descending by index to guarantee things are deterministic
            return result.Distinct().OrderByDescending(column => column.Index).ToList();
        }

        /// <summary>
        /// Row counterpart of RemoveColumns: it deletes rows bottom-up and either fits the grid or
        /// shrinks the designer height by the removed heights.
        /// </summary>
        public static void RemoveRows(GridViewModel viewModel)
        {
            var totalHeight = viewModel.Designer.ComponentHeight;
            var matrix = GetMatrix(viewModel.Cells, viewModel.Rows.Count, viewModel.Columns.Count);
            var rowsToRemove = GetSelectedRows(viewModel);
            var deletedComponents = new List<IComponent>();
            foreach (var row in rowsToRemove)
            {
                deletedComponents.AddRange(
                    RemoveRow(viewModel, matrix, row, height => totalHeight -= height)
                );
            }
            viewModel.DestroyComponents(deletedComponents);
            viewModel.ReinitializeGrid();
            //we need to "fit" only nested Grid, for outer one we just resize it to fit content
            if (viewModel.Designer.IsParentGrid || ReportDesignHelpers.IsFplReport(viewModel.Designer.Component))
            {
                Fit(viewModel);
            }
            else
            {
                viewModel.Designer.SetHeight(totalHeight);
            }
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Walks the columns of the removed row. Anchored cells move down one row and shrink, or
        /// are deleted if they span only one row. An empty slot is covered from above, so the scan
        /// moves upwards in that column and reduces the first anchor's RowSpan. Columns covered by
        /// the cell's ColSpan are skipped.
        /// </summary>
        private static IEnumerable<IComponent> RemoveRow(GridViewModel viewModel, Cell[,] matrix, Row row, Action<Length> onRemoved)
        {
            var removedComponents = new List<IComponent>();
            var columns = matrix.GetLength(1);
            for (var i = 0; i < columns; i++)
            {
                var cell = matrix[row.Index, i];
                if (cell != null)
                {
                    if (cell.RowSpan > 1)
                    {
                        // Rows are renumbered only after this loop, so Rows[Index + 1] is still
                        // the row below the removed one.
                        cell.Row = viewModel.Rows[cell.Row.Index + 1];
                        cell.RowSpan--;
                    }
                    else
                    {
                        viewModel.Cells.Remove(cell);
                        viewModel.Designer.ReportItem.ReportItems.Remove(cell.ReportItem);
                        removedComponents.Add(cell.ReportItem);
                    }
                }
                else
                {
                    for (var j = row.Index - 1; j >= 0; j--)
                    {
                        cell = matrix[j, i];
                        if (cell != null)
                        {
                            cell.RowSpan--;
                            break;
                        }
                    }
                }

                if (cell.ColSpan > 1)
                    i += cell.ColSpan - 1;
            }

            viewModel.Rows.Remove(row);
            // The descriptor at the removed row's index is queued for destruction with the cells'
            // report items.
            removedComponents.Add(viewModel.RowDescriptors[row.Index]);
            foreach (var otherRow in viewModel.Rows)
            {
                if (otherRow.Index > row.Index)
                    otherRow.Index--;
            }

            onRemoved.Invoke(row.Height);
            return removedComponents;
        }

        /// <summary>
        /// Merges the selected rows with the rows covered by selected cells, removes duplicates,
        /// and sorts the result highest index first so removal works bottom-up.
        /// </summary>
        private static List<Row> GetSelectedRows(GridViewModel viewModel)
        {
            var result = viewModel.SelectedRows;
            //Collect rows spanned by selected cells
            foreach (var cell in viewModel.SelectedCells)
            {
                for (var i = cell.StartRowIndex; i <= cell.EndRowIndex; i++)
                {
                    result.Add(viewModel.Rows[i]);
                }
            }
            //Distinct and sort descending by index to guarantee things are deterministic
            return result.Distinct().OrderByDescending(row => row.Index).ToList();
        }

        /// <summary>
        /// Places each cell only at its anchor slot (row, column); slots covered by spans stay
        /// null. If two cells share an anchor, the later one wins.
        /// </summary>
        private static Cell[,] GetMatrix(IEnumerable<Cell> cells, int rowCount, int columnCount)
        {
            var matrix = new Cell[rowCount, columnCount];
            foreach (var cell in cells)
            {
                var rowIndex = cell.Row.Index;
                var columnIndex = cell.Column.Index;
                matrix[rowIndex, columnIndex] = cell;
            }
            return matrix;
        }

        public static bool CanSplit(GridViewModel viewModel)
        {
            if (viewModel == null)
                return false;

            //If there is a selected cell with either Row- or ColumnSpan greater than one - Split button is enabled
            return viewModel.SelectedCells.Any(cell => cell.ColSpan > 1 || cell.RowSpan > 1);
        }

        /// <summary>
        /// Gives every slot a selected spanned cell covered, except its anchor, a new 1x1 cell.
        /// Each new cell is styled from the original's style and added to both Cells and the
        /// designer's ReportItems. For example, a 2x2 cell at (1,1) yields new cells at (1,2),
        /// (2,1) and (2,2).
        /// </summary>
        public static void Split(GridViewModel viewModel)
        {
            foreach (var cell in viewModel.SelectedCells.Where(c => c.ColSpan > 1 || c.RowSpan > 1))
            {
                for (var rowIndex = cell.StartRowIndex; rowIndex <= cell.EndRowIndex; rowIndex++)
                {
                    for (var columnIndex = cell.StartColumnIndex; columnIndex <= cell.EndColumnIndex; columnIndex++)
                    {
                        //Skip first cell
                        if (cell.Column.Index == columnIndex && cell.Row.Index == rowIndex)
                            continue;
                        var splitCell = new Cell(viewModel.Columns[columnIndex], viewModel.Rows[rowIndex], viewModel.Designer.Host, viewModel.StyledReportItem(cell.ReportItem.Style))
                        {
                            ColSpan = 1, RowSpan = 1
                        };
                        viewModel.Cells.Add(splitCell);
                        viewModel.Designer.ReportItem.ReportItems.Add(splitCell.ReportItem);
                    }
                }
                // The loop conditions read EndRowIndex and EndColumnIndex on every pass, so the
                // spans are reset only after both loops finish.
                cell.RowSpan = 1;
                cell.ColSpan = 1;
            }
            viewModel.ReinitializeGrid();
            viewModel.Update(true);
            viewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Left inserts at the lowest selected column index; Right inserts after the highest.
        /// </summary>
        internal enum ColumnPosition
        {
            Left = 0,
            Right = 1
        }
        /// <summary>
        /// Above inserts at the lowest selected row index; Below inserts after the highest.
        /// </summary>
        internal enum RowPosition
        {
            Above = 0,
            Below = 1
        }
    }
}

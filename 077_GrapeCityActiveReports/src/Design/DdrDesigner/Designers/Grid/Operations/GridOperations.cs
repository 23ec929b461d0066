/*
 * Edits a grid designer's layout: it inserts and removes rows and columns, merges and splits
 * cells, and evens out the widths or heights of the selection. Each public method that changes the
 * grid reads the selection from a GridViewModel and changes Cell spans and the Index values of Row
 * and Column. It then ends with model.Update(true) and FixDesignerBounds. Rows and columns are
 * looked up both by list position and by Index, so every insert or removal shifts the Index of
 * later members to keep the two equal. The Can* methods check the selection for the matching
 * action, and removals destroy report item components only after all layout changes are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Models;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Operations
{
    /// <summary>
    /// Every method takes the view model and changes it in place; nothing is cached between calls.
    /// </summary>
    internal static class GridOperations
    {
        /// <summary>
        /// Tells AddColumn on which side of the selected columns the new column goes.
        /// </summary>
        internal enum ColumnPosition
        {
            Left,
            Right,
        }

        /// <summary>
        /// Tells AddRow on which side of the selected rows the new row goes.
        /// </summary>
        internal enum RowPosition
        {
            Above,
            Below,
        }

        #region Add

        /// <summary>
        /// Inserts a column of DefaultCellWidth at the given position, using the column to its left
        /// (or column 0 when inserting at the front) to decide which cells grow and which get a new
        /// neighbour.
        /// </summary>
        public static void AddColumn(GridViewModel model, int index)
        {
            var width = model.DefaultCellWidth;

            // For index 3 the reference column is 2; for index 0 it stays 0, because there is no
            // column on the left.
            var adjustedIndex = (index > 0) ? index - 1 : 0;
            var column = new Column
            {
                Index = index,
                Width = width,
            };

            foreach (var cell in model.GetCellsPlasedInColumn(adjustedIndex))
            {
                // A cell that spans across the insertion point grows by one instead of
                // receiving a new neighbour; a cell whose edge is at the insertion point gets a
                // new one-column cell.
                if ((index > 0 && cell.EndColumnIndex > adjustedIndex) || (index == 0 && cell.StartColumnIndex < adjustedIndex))
                {
                    cell.ColSpan++;
                }
                else
                {
                    model.AddCell(1, cell.RowSpan, cell.Row, column);
                }
            }

            // Indices are shifted before the new column joins the list, so the new column keeps
            // Index == index while every later column moves up by one. This keeps list position
            // and Index equal after the Insert below.
            foreach (var column2 in model.Columns)
            {
                if (column2.Index >= index)
                {
                    column2.Index++;
                }
            }

            model.Columns.Insert(index, column);

            // The designer grows by exactly the added width, so the component width stays equal to
            // the sum of the column widths.
            model.Designer.SetWidth(model.Designer.ComponentWidth + width);

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// Inserts one column beside the selection: Left uses the lowest selected index, Right uses
        /// the highest. The cells of that column are then either widened across the new column or
        /// given a new one-column cell.
        /// </summary>
        public static void AddColumn(GridViewModel model, ColumnPosition position)
        {
            var width = model.DefaultCellWidth;

            var selectedColumns = GetSelectedColumns(model);
            // Min and Max throw on an empty sequence, so at least one column or cell must be
            // selected.
            var selectedIndex = (position == ColumnPosition.Left) ? selectedColumns.Min(c => c.Index) : selectedColumns.Max(c => c.Index);

            var index = selectedIndex;
            if (position == ColumnPosition.Right)
            {
                // Right inserts after the selection; e.g. selected columns 1 and 2 give
                // selectedIndex 2 and insertion index 3.
                index++;
            }

            var column = new Column { Index = index, Width = width };

            foreach (var cell in model.GetCellsPlasedInColumn(selectedIndex))
            {
                // A cell that reaches past the boundary already covers the new slot and just
                // grows. For Right with selectedIndex 2, a cell over columns 1..4 (EndColumnIndex
                // 4) becomes ColSpan+1, while a cell ending at column 2 gets a new cell in column
                // 3.
                if ((position == ColumnPosition.Right && cell.EndColumnIndex > selectedIndex) || (position == ColumnPosition.Left && cell.StartColumnIndex < selectedIndex))
                {
                    cell.ColSpan++;
                }
                else
                {
                    model.AddCell(1, cell.RowSpan, cell.Row, column);
                }
            }

            if (position == ColumnPosition.Left)
            {
                // Runs before indices shift, so the descriptor found by the lowest selected index
                // is still the one for the selected column.
                KeepSelectedMember(model, true);
            }

            foreach (var column2 in model.Columns)
            {
                if (column2.Index >= index)
                {
                    column2.Index++;
                }
            }

            model.Columns.Insert(index, column);

            model.Designer.SetWidth(model.Designer.ComponentWidth + width);

            // Parent grids and FPL reports rescale all columns to the component width instead of
            // relying on the plain width sum.
            if (model.Designer.IsParentGrid || DesignerHelpers.IsFplReport(model.Designer.Component))
            {
                Fit(model);
            }

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// Row counterpart of the positional AddColumn: Above uses the lowest selected row, Below
        /// the highest. Cells in that row either grow by one row or get a one-row neighbour that
        /// keeps their ColSpan and Column.
        /// </summary>
        public static void AddRow(GridViewModel model, RowPosition position)
        {
            var height = model.DefaultCellHeight;

            var selectedRows = GetSelectedRows(model);
            var selectedIndex = position == RowPosition.Above ? selectedRows.Min(r => r.Index) : selectedRows.Max(r => r.Index);

            var index = selectedIndex;
            if (position == RowPosition.Below)
            {
                index++;
            }

            var row = new Row { Index = index, Height = height };

            foreach (var cell in model.GetCellsPlasedInRow(selectedIndex))
            {
                // For Below with selectedIndex 1, a cell over rows 0..3 grows to cover the new row
                // 2, while a cell ending at row 1 gets a new cell in row 2.
                if ((position == RowPosition.Below && cell.EndRowIndex > selectedIndex) || (position == RowPosition.Above && cell.StartRowIndex < selectedIndex))
                {
                    cell.RowSpan++;
                }
                else
                {
                    model.AddCell(cell.ColSpan, 1, row, cell.Column);
                }
            }

            if (position == RowPosition.Above)
            {
                KeepSelectedMember(model, false);
            }

            // As with columns, later rows move up before the new row is inserted, so list position
            // and Index stay equal.
            foreach (var row2 in model.Rows)
            {
                if (row2.Index >= index)
                {
                    row2.Index++;
                }
            }

            model.Rows.Insert(index, row);

            model.Designer.SetHeight(model.Designer.ComponentHeight + height);

            if (model.Designer.IsParentGrid || DesignerHelpers.IsFplReport(model.Designer.Component))
            {
                Fit(model);
            }

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// Scales every column and row by one ratio so their totals match the component size; each
        /// length keeps its original unit.
        /// </summary>
        private static void Fit(GridViewModel model)
        {
            // Example: a component 3000 twips wide with columns of 1000, 1000 and 1500 gives a
            // ratio of 3000/3500, about 0.857, so the columns become about 857, 857 and 1286.
            var progressRatioOfWidth = (float)model.Designer.ComponentWidth.ToTwips() / model.Columns.Sum(c => c.Width.ToTwips());
            var progressRatioOfHeight = (float)model.Designer.ComponentHeight.ToTwips() / model.Rows.Sum(r => r.Height.ToTwips());

            // A ratio of exactly 1 means the sizes already match, and a zero ratio would collapse
            // every column, so both cases leave the widths unchanged.
            if (Math.Abs(progressRatioOfWidth) > 0 && (progressRatioOfWidth != 1))
            {
                foreach (var col in model.Columns)
                {
                    col.Width = Length.FromTwips(col.Width.ToTwips() * progressRatioOfWidth, col.Width.OriginalUnit);
                }
            }

            if (Math.Abs(progressRatioOfHeight) > 0 && (progressRatioOfHeight != 1))
            {
                foreach (var row in model.Rows)
                {
                    row.Height = Length.FromTwips(row.Height.ToTwips() * progressRatioOfHeight, row.Height.OriginalUnit);
                }
            }
        }

        /// <summary>
        /// Marks the descriptor of the lowest selected column (col true) or row (col false) with
        /// KeepSelected. With nothing selected it returns without changes.
        /// </summary>
        private static void KeepSelectedMember(GridViewModel m, bool col)
        {
            if ((col && !m.SelectedColumns.Any())
                || (!col && !m.SelectedRows.Any()))
            {
                return;
            }

            if (col)
            {
                m.ColumnDescriptors[m.SelectedColumns.Min(c => c.Index)].KeepSelected = true;
                return;
            }

            m.RowDescriptors[m.SelectedRows.Min(r => r.Index)].KeepSelected = true;
        }
        #endregion

        #region Distribute
        /// <summary>
        /// Distributing needs at least two selected columns; a null model means there is no grid to
        /// act on.
        /// </summary>
        public static bool CanDistributeColumns(GridViewModel model)
        {
            if (model == null)
            {
                return false;
            }

            return model.SelectedColumns.Count > 1;
        }

        /// <summary>
        /// Distributing needs at least two selected rows; a null model gives false.
        /// </summary>
        public static bool CanDistributeRows(GridViewModel model)
        {
            if (model == null)
            {
                return false;
            }

            return model.SelectedRows.Count > 1;
        }

        /// <summary>
        /// Gives every selected column that CanSizeColumn allows the same width, keeping the total
        /// of those columns unchanged. At least one such column must remain, since the count is a
        /// divisor and Last() is called.
        /// </summary>
        public static void DistributeColumnsEvenly(GridViewModel model)
        {
            var targetColumns = model.SelectedColumns.Where(model.CanSizeColumn).ToList();
            var sumWidthTwips = targetColumns.Sum(c => c.Width.ToTwips());
            var newWidthTwips = sumWidthTwips / targetColumns.Count;
            foreach (var column in targetColumns)
            {
                column.Width = Length.FromTwips(newWidthTwips, column.Width.OriginalUnit);
            }

            // Whatever the division and the FromTwips conversion lost goes onto the last column.
            // E.g. 1000, 1001 and 1000 sum to 3001; if each becomes 1000, the last one ends at
            // 1001.
            var diffTwips = sumWidthTwips - targetColumns.Sum(c => c.Width.ToTwips());
            var lastColumn = targetColumns.Last();
            lastColumn.Width = Length.FromTwips(lastColumn.Width.ToTwips() + diffTwips, lastColumn.Width.OriginalUnit);

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// Gives every selected row that CanSizeRow allows the same height, with any leftover from
        /// rounding placed on the last row so the total height stays the same.
        /// </summary>
        public static void DistributeRowsEvenly(GridViewModel model)
        {
            var targetRows = model.SelectedRows.Where(model.CanSizeRow).ToList();
            var sumHeightTwips = targetRows.Sum(r => r.Height.ToTwips());
            var newHeightTwips = sumHeightTwips / targetRows.Count;
            foreach (var column in targetRows)
            {
                column.Height = Length.FromTwips(newHeightTwips, column.Height.OriginalUnit);
            }

            var diffTwips = sumHeightTwips - targetRows.Sum(r => r.Height.ToTwips());
            var lastRow = targetRows.Last();
            lastRow.Height = Length.FromTwips(lastRow.Height.ToTwips() + diffTwips, lastRow.Height.OriginalUnit);

            model.Update(true);
            model.FixDesignerBounds();
        }
        #endregion

        #region Merge
        /// <summary>
        /// Merging needs at least two selected cells that together fill their bounding rectangle
        /// with no gaps.
        /// </summary>
        public static bool CanMerge(GridViewModel model)
        {
            if (model == null)
            {
                return false;
            }

            if (model.SelectedCells.Count < 2)
            {
                return false;
            }

            var shape = GetCellRange(model.SelectedCells);
            if (!CheckShape(shape))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks each grid slot covered by a cell in the range in a matrix the size of the bounding
        /// box, then fails if any slot is left unmarked. E.g. single cells at (row 0, col 0) and
        /// (row 1, col 1) give a 2x2 box, and slots (0,1) and (1,0) stay false, so merging is
        /// refused.
        /// </summary>
        private static bool CheckShape(CellRange range)
        {
            var startColumnIndex = range.StartColumn;
            var startRowIndex = range.StartRow;

            var ncols = range.EndColumn - range.StartColumn;

            // Both dimensions add one because the range end is inclusive: columns 1..3 need three
            // matrix columns.
            var matrix = new bool[range.EndRow - range.StartRow + 1, ncols + 1];

            foreach (var cell in range.Cells)
            {
                var icol = cell.Column.Index - startColumnIndex;
                var irow = cell.Row.Index - startRowIndex;

                for (var i = 0; i < cell.RowSpan; i++)
                {
                    for (var j = 0; j < cell.ColSpan; j++)
                    {
                        matrix[irow + i, icol + j] = true;
                    }
                }
            }

            for (var i = matrix.GetLowerBound(0); i <= matrix.GetUpperBound(0); i++)
            {
                for (var j = matrix.GetLowerBound(1); j <= matrix.GetUpperBound(1); j++)
                {
                    if (!matrix[i, j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the bounding box of the cells using inclusive end indices. A cell starting at
        /// column 2 with ColSpan 3 ends at column 4, so the box reaches at least column 4.
        /// </summary>
        private static CellRange GetCellRange(List<Cell> selectedCells)
        {
            var minColumnIndex = int.MaxValue;
            var minRowIndex = int.MaxValue;
            var maxColumnIndex = int.MinValue;
            var maxRowIndex = int.MinValue;

            foreach (var cell in selectedCells)
            {
                minColumnIndex = (cell.Column.Index < minColumnIndex) ? cell.Column.Index : minColumnIndex;
                maxColumnIndex = (((cell.Column.Index + cell.ColSpan - 1) > maxColumnIndex)) ? cell.Column.Index + cell.ColSpan - 1 : maxColumnIndex;
                minRowIndex = (cell.Row.Index < minRowIndex) ? cell.Row.Index : minRowIndex;
                maxRowIndex = (((cell.Row.Index + cell.RowSpan - 1) > maxRowIndex)) ? cell.Row.Index + cell.RowSpan - 1 : maxRowIndex;
            }

            return new CellRange(minColumnIndex, maxColumnIndex, minRowIndex, maxRowIndex)
            {
                Cells = selectedCells.ToList(),
            };
        }

        /// <summary>
        /// Keeps the first selected cell, removes the others from the model and the parent report
        /// items, and stretches the kept cell over the whole range. Callers check CanMerge first,
        /// since a gap in the range would leave slots uncovered.
        /// </summary>
        public static void Merge(GridViewModel model)
        {
            var selectedCellRange = GetCellRange(model.SelectedCells);
            var removedComponents = new List<System.ComponentModel.IComponent>();

            var firstCell = selectedCellRange.Cells.FirstOrDefault();
            foreach (var cell in selectedCellRange.Cells)
            {
                if (cell != firstCell)
                {
                    model.Cells.Remove(cell);
                    model.Designer.ReportItem.ReportItems.Remove(cell.ReportItem);
                    // The removed report items are only collected here and destroyed together
                    // after the layout change.
                    removedComponents.Add(cell.ReportItem);
                }
            }

            // The kept cell moves to the top-left of the range. E.g. columns 1..3 and rows 0..1
            // give Column 1, Row 0, ColSpan 3, RowSpan 2.
            firstCell.Column = model.Columns.FirstOrDefault(c => c.Index == selectedCellRange.StartColumn);
            firstCell.Row = model.Rows.FirstOrDefault(r => r.Index == selectedCellRange.StartRow);
            firstCell.RowSpan = selectedCellRange.EndRow - selectedCellRange.StartRow + 1;
            firstCell.ColSpan = selectedCellRange.EndColumn - selectedCellRange.StartColumn + 1;

            model.DestroyComponents(removedComponents);
            model.ReinitializeGrid();
            model.Update(true);
            model.FixDesignerBounds();
        }
        #endregion

        #region Remove

        /// <summary>
        /// Removal needs at least two columns and at least one column left out of the selection, so
        /// the grid never ends up with no columns.
        /// </summary>
        public static bool CanRemoveColumns(GridViewModel model)
        {
            if (model == null)
            {
                return false;
            }

            var selectedColumns = GetSelectedColumns(model);
            return model.Columns.Count >= 2 && selectedColumns.Count < model.Columns.Count;
        }

        /// <summary>
        /// Row counterpart: at least two rows, and the selection must leave at least one row.
        /// </summary>
        public static bool CanRemoveRows(GridViewModel model)
        {
            if (model == null)
            {
                return false;
            }

            var selectedRows = GetSelectedRows(model);
            return model.Rows.Count >= 2 && selectedRows.Count < model.Rows.Count;
        }

        /// <summary>
        /// Removes every selected column (including those covered by selected cells), starting with
        /// the highest index. The designer width shrinks by each removed width, unless the grid is
        /// refitted.
        /// </summary>
        public static void RemoveColumns(GridViewModel model)
        {
            var width = model.Designer.ComponentWidth;

            // The matrix is built once before any removal. Because GetSelectedColumns sorts by
            // descending index, each removal only shifts indices above the columns still to be
            // removed, so the matrix positions for those columns stay valid.
            var matrix = GetMatrix(model.Cells, model.Rows.Count, model.Columns.Count);
            var selectedColumns = GetSelectedColumns(model);

            //move removed component for last removal for prefer error in reunion
            var removedComponments = new List<System.ComponentModel.IComponent>();
            foreach (var column in selectedColumns)
            {
                // The callback subtracts each removed column's width from the running total that
                // later becomes the designer width.
                removedComponments.AddRange(RemoveColumn(model, matrix, column, w => width -= w));
            }

            model.DestroyComponents(removedComponments);
            model.ReinitializeGrid();

            if (model.Designer.IsParentGrid || DesignerHelpers.IsFplReport(model.Designer.Component))
            {
                Fit(model);
            }
            else
            {
                model.Designer.SetWidth(width);
            }

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// Removes the single column at the given list position, using the same steps and width
        /// handling as RemoveColumns.
        /// </summary>
        public static void RemoveColumn(GridViewModel model, int columnIndex)
        {
            var width = model.Designer.ComponentWidth;

            var matrix = GetMatrix(model.Cells, model.Rows.Count, model.Columns.Count);

            //move removed component for last removal for prefer error in reunion
            var removedComponments = new List<System.ComponentModel.IComponent>();
            removedComponments.AddRange(RemoveColumn(model, matrix, model.Columns[columnIndex], w => width -= w));

            model.DestroyComponents(removedComponments);
            model.ReinitializeGrid();

            if (model.Designer.IsParentGrid || DesignerHelpers.IsFplReport(model.Designer.Component))
            {
                Fit(model);
            }
            else
            {
                model.Designer.SetWidth(width);
            }

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// GetMatrix stores a cell only at its top-left slot. A non-null slot in the target column
        /// is therefore a cell starting there: it either shifts right and narrows, or is removed. A
        /// null slot means a cell from the left spans across the column, so the nearest cell to the
        /// left in that row is narrowed by one.
        /// </summary>
        private static IEnumerable<System.ComponentModel.IComponent> RemoveColumn(GridViewModel model, Cell[,] matrix, Column deleteTarget, Action<Length> onWidthChanged)
        {
            var removedComponments = new List<System.ComponentModel.IComponent>();

            var rows = matrix.GetLength(0);
            for (var i = 0; i < rows; i++)
            {
                var cell = matrix[i, deleteTarget.Index];
                if (cell != null)
                {
                    if (cell.ColSpan > 1)
                    {
                        // The next column is found by list position, which relies on Columns being
                        // ordered so that position equals Index.
                        cell.Column = model.Columns[cell.Column.Index + 1];
                        cell.ColSpan--;
                    }
                    else
                    {
                        model.Cells.Remove(cell);
                        model.Designer.ReportItem.ReportItems.Remove(cell.ReportItem);
                        removedComponments.Add(cell.ReportItem);
                    }
                }
                else
                {
                    for (var j = deleteTarget.Index - 1; j >= 0; j--)
                    {
                        cell = matrix[i, j];
                        if (cell != null)
                        {
                            cell.ColSpan--;
                            break;
                        }
                    }
                }

                // Rows covered by a row-spanning cell are skipped so that the same cell is not
                // narrowed twice. E.g. a 2x2 cell at (0,0) with column 1 removed: row 0 narrows it
                // to ColSpan 1, then i jumps past row 1.
                if (cell.RowSpan > 1)
                {
                    i += cell.RowSpan - 1;
                }
            }

            // The target still holds its old Index here, so the descriptor lookup below uses the
            // removed column's position.
            model.Columns.Remove(deleteTarget);
            if (model.ColumnDescriptors.Count > 0)
            {
                removedComponments.Add(model.ColumnDescriptors[deleteTarget.Index]);
            }

            // Later columns move down one index to close the gap left by the removed column.
            foreach (var column in model.Columns)
            {
                if (column.Index > deleteTarget.Index)
                {
                    column.Index--;
                }
            }

            onWidthChanged(deleteTarget.Width);

            return removedComponments;
        }

        /// <summary>
        /// Combines explicitly selected columns with every column spanned by a selected cell, then
        /// removes duplicates and sorts from highest to lowest index. The remove methods depend on
        /// that order.
        /// </summary>
        private static List<Column> GetSelectedColumns(GridViewModel model)
        {
            var selectedColumns = model.SelectedColumns;

            foreach (var cell in model.SelectedCells)
            {
                for (var i = cell.StartColumnIndex; i <= cell.EndColumnIndex; i++)
                {
                    selectedColumns.Add(model.Columns[i]);
                }
            }

            return selectedColumns.Distinct().OrderByDescending(c => c.Index).ToList();
        }

        /// <summary>
        /// Removes every selected row (including those covered by selected cells), starting with
        /// the highest index. The designer height shrinks by each removed height, unless the grid
        /// is refitted.
        /// </summary>
        public static void RemoveRows(GridViewModel model)
        {
            var height = model.Designer.ComponentHeight;

            var matrix = GetMatrix(model.Cells, model.Rows.Count, model.Columns.Count);
            var selectedRows = GetSelectedRows(model);

            //move removed component for last removal for prefer error in reunion
            var removedComponments = new List<System.ComponentModel.IComponent>();
            foreach (var row in selectedRows)
            {
                removedComponments.AddRange(RemoveRow(model, matrix, row, h => height -= h));
            }

            model.DestroyComponents(removedComponments);
            model.ReinitializeGrid();

            if (model.Designer.IsParentGrid || DesignerHelpers.IsFplReport(model.Designer.Component))
            {
                Fit(model);
            }
            else
            {
                model.Designer.SetHeight(height);
            }

            model.Update(true);
            model.FixDesignerBounds();
        }

        /// <summary>
        /// Row counterpart of the column removal. A cell starting in the target row moves down and
        /// shortens, or is removed if it has a single row. A null slot means a cell from above
        /// spans the row, so the nearest cell above in that column loses one row.
        /// </summary>
        private static IEnumerable<System.ComponentModel.IComponent> RemoveRow(GridViewModel model, Cell[,] matrix, Row deleteTarget, Action<Length> onHeightChanged)
        {
            var removedComponments = new List<System.ComponentModel.IComponent>();

            var columns = matrix.GetLength(1);
            for (var j = 0; j < columns; j++)
            {
                var cell = matrix[deleteTarget.Index, j];
                if (cell != null)
                {
                    if (cell.RowSpan > 1)
                    {
                        cell.Row = model.Rows[cell.Row.Index + 1];
                        cell.RowSpan--;
                    }
                    else
                    {
                        model.Cells.Remove(cell);
                        model.Designer.ReportItem.ReportItems.Remove(cell.ReportItem);
                        removedComponments.Add(cell.ReportItem);
                    }
                }
                else
                {
                    for (var i = deleteTarget.Index - 1; i >= 0; i--)
                    {
                        cell = matrix[i, j];
                        if (cell != null)
                        {
                            cell.RowSpan--;
                            break;
                        }
                    }
                }

                // Columns covered by a column-spanning cell are skipped so that one cell is
                // changed only once per removed row.
                if (cell.ColSpan > 1)
                {
                    j += cell.ColSpan - 1;
                }
            }

            // The descriptor is taken by the removed row's old Index before later rows are
            // renumbered.
            model.Rows.Remove(deleteTarget);

            removedComponments.Add(model.RowDescriptors[deleteTarget.Index]);

            foreach (var row in model.Rows)
            {
                if (row.Index > deleteTarget.Index)
                {
                    row.Index--;
                }
            }

            onHeightChanged(deleteTarget.Height);

            return removedComponments;
        }

        /// <summary>
        /// Combines selected rows with every row spanned by a selected cell, removes duplicates,
        /// and sorts by descending index so that removing rows does not shift rows still waiting to
        /// be removed.
        /// </summary>
        private static List<Row> GetSelectedRows(GridViewModel model)
        {
            var selectedRows = model.SelectedRows;

            foreach (var cell in model.SelectedCells)
            {
                for (var i = cell.StartRowIndex; i <= cell.EndRowIndex; i++)
                {
                    selectedRows.Add(model.Rows[i]);
                }
            }

            return selectedRows.Distinct().OrderByDescending(r => r.Index).ToList();
        }

        /// <summary>
        /// Places each cell only at its top-left slot; slots covered by a span stay null, and the
        /// remove methods use that null to spot spanned slots.
        /// </summary>
        private static Cell[,] GetMatrix(IEnumerable<Cell> cells, int rows, int cols)
        {
            var matrix = new Cell[rows, cols];

            foreach (var cell in cells)
            {
                var rowIndex = cell.Row.Index;
                var colIndex = cell.Column.Index;

                matrix[rowIndex, colIndex] = cell;
            }

            return matrix;
        }
        #endregion

        #region Split
        /// <summary>
        /// Splitting is possible when any selected cell spans more than one row or column.
        /// </summary>
        public static bool CanSplit(GridViewModel m)
        {
            if (m == null)
            {
                return false;
            }

            return m.SelectedCells.Any(c => c.ColSpan > 1 || c.RowSpan > 1);
        }

        /// <summary>
        /// Breaks every spanning selected cell into one-cell pieces. The original cell keeps its
        /// top-left slot, and a new cell with a copy of its style fills each other covered slot.
        /// E.g. a 2x2 cell at (0,0) gains new cells at (0,1), (1,0) and (1,1).
        /// </summary>
        public static void Split(GridViewModel m)
        {
            foreach (var cell in m.SelectedCells.Where(c => c.ColSpan > 1 || c.RowSpan > 1))
            {
                for (var i = cell.StartRowIndex; i <= cell.EndRowIndex; i++)
                {
                    for (var j = cell.StartColumnIndex; j <= cell.EndColumnIndex; j++)
                    {
                        if ((cell.Column.Index == j) && (cell.Row.Index == i))
                        {
                            continue;
                        }

                        // New cells are looked up by list position j and i, which relies on
                        // Columns and Rows being ordered by Index.
                        var newCell = new Cell(m.Columns[j], m.Rows[i], m.Designer.Host, m.StyledReportItem(cell.ReportItem.Style))
                        {
                            ColSpan = 1,
                            RowSpan = 1,
                        };
                        m.Cells.Add(newCell);

                        // Each new report item is also added to the parent report items so that
                        // the new cell appears in the report.
                        m.Designer.ReportItem.ReportItems.Add(newCell.ReportItem);
                    }
                }

                // The original shrinks to one slot only after the loop, because the new cells now
                // cover the rest of its former area.
                cell.RowSpan = 1;
                cell.ColSpan = 1;
            }

            m.ReinitializeGrid();
            m.Update(true);
            m.FixDesignerBounds();
        }
        #endregion
    }
}

/*
 * Handles grid editing of a matrix report item in the designer. It resizes rows and columns, puts
 * a report item or a dragged data field into a cell, picks the drop-insert direction and builds
 * the current grid selection. The resize paths keep the matrix model sizes and the cached
 * `_rowHeights`/`_columnWidths` lists in step. When `IsParentGrid` is set, they hand the work to
 * `DesignerUtilities.ResizeColumnsRowsSet`, passing accessor lambdas and the per-index internal
 * resize methods as callbacks. Cell edits turn grid coordinates into a matrix section by
 * subtracting grouping counts, and the shown model edits run between `StartTransaction` and
 * `EndTransaction`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.DdrDesigner.General;
using GrapeCity.ActiveReports.Design.DdrDesigner.MatrixWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.PropertyBrowser;
using GrapeCity.ActiveReports.Design.Win.PropertyBrowser.Editors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.ActiveReports;
using GrapeCity.Enterprise.Data.Expressions;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    internal sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        void IGridAdapter.IncreaseRowsHeight(ICollection rowsIndex, Length heightIncrease, Length minRowSize)
        {
            // A null or empty index set is a no-op, which also keeps the `Min`/`Max` calls below
            // from running on an empty sequence.
            if (rowsIndex == null || rowsIndex.Count == 0)
                return;

            // The set-based path runs only when this matrix is a parent grid and the row-height
            // cache exists; otherwise each row is resized on its own in the loop below.
            if (IsParentGrid && _rowHeights != null)
            {
                // Gives the shared resize helper row objects, returning null for any index whose
                // component is not a `MatrixRow`.
                Func<int, GridRowColumn> getRow = (index) =>
                {
                    MatrixRow row = ((IGridAdapter)this).GetComponentForRow(index) as MatrixRow;
                    if (row == null)
                        return null;
                    return row;
                };
                // A non-matrix row reports `Length.Empty`, so the helper gets a value instead of
                // an exception.
                Func<GridRowColumn, Length> getRowHeight = (row) =>
                {
                    MatrixRow currentRow = row as MatrixRow;
                    if (currentRow == null)
                        return Length.Empty;
                    return currentRow.Height;
                };
                // The effective minimum is the larger of the caller's minimum and the
                // culture-specific minimum cell height, so a caller minimum below the UI minimum
                // is raised to it.
                Length minRowSizeValue = minRowSize > (DesignerCultureService.GridUIMinCellSize.Height) ? minRowSize : (DesignerCultureService.GridUIMinCellSize.Height);

                // Only the extremes of the index set matter: they decide whether the set touches
                // the last cached row and whether it starts at row zero.
                int minRowIndex = rowsIndex.Cast<int>().Min();
                int maxRowIndex = rowsIndex.Cast<int>().Max();
                // If any index lies past the cache, the whole request is dropped rather than
                // applied partly.
                if (maxRowIndex >= _rowHeights.Count)
                    return;
                // Shrinking a set that ends on the last cached row but does not start at row zero
                // goes through the helper with the flag set to true. A set ending before the last
                // row uses false. Any other case, such as growing a set that includes the last
                // row, changes nothing.
                if (maxRowIndex == _rowHeights.Count - 1 && minRowIndex > 0 && heightIncrease.ToTwips() < 0)
                    DesignerUtilities.ResizeColumnsRowsSet(rowsIndex, heightIncrease, minRowSize, minRowSizeValue, true, getRow, getRowHeight, IncreaseRowHeightInternal);
                else if (maxRowIndex < _rowHeights.Count - 1)
                    DesignerUtilities.ResizeColumnsRowsSet(rowsIndex, heightIncrease, minRowSize, minRowSizeValue, false, getRow, getRowHeight, IncreaseRowHeightInternal);
            }
            else
            {
                // Rows are resized in order. The loop stops at the first index that is not a
                // `MatrixRow`, and rows already processed keep their new heights.
                foreach (int rowIndex in rowsIndex)
                {
                    if (!(((IGridAdapter)this).GetComponentForRow(rowIndex) is MatrixRow))
                        return;
                    IncreaseRowHeightInternal(rowIndex, heightIncrease, minRowSize);
                }
            }
        }
        /// <summary>
        /// Resizes one matrix column and mirrors the result into `_columnWidths`. When the cache
        /// holds an extra trailing entry beyond the matrix columns plus row-grouping columns, the
        /// increase is shared with that trailing entry.
        /// </summary>
        private void IncreaseColumnsWidthInternal(int columnIndex, Length effectiveIncrease, Length minColumnSize)
        {
            MatrixColumn column = ((IGridAdapter)this).GetComponentForColumn(columnIndex) as MatrixColumn;
            if (column == null)
                return;

            // The minimum width is the larger of the caller's minimum and the UI minimum cell
            // width.
            Length minColumnSizeValue = minColumnSize > (DesignerCultureService.GridUIMinCellSize.Width) ? minColumnSize : (DesignerCultureService.GridUIMinCellSize.Width);

            bool updateStaticColumn = false;
            // The sharing applies only to a data column past the row-grouping header columns and
            // not to the trailing cache entry itself. Example: 2 row groupings, 3 matrix columns
            // and 6 cached widths; column index 3 qualifies, while index 1 or 5 does not.
            if (_columnWidths != null && _columnWidths.Count > ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count
                && columnIndex >= ReportItem.RowGroupings.Count && columnIndex < (_columnWidths.Count - 1))
            {
                // With a non-negative minimum the increase is halved. Example: +200 twips becomes
                // +100 for the column and +100 for the trailing entry. A negative minimum leaves
                // the full increase for both.
                if (minColumnSize >= Length.Zero)
                    effectiveIncrease = Length.FromTwips(effectiveIncrease.ToTwips() / 2, effectiveIncrease.OriginalUnit);
                updateStaticColumn = true;
            }

            // The new width is clamped from below. Example: a width of 300 twips plus -500 gives
            // -200, which is below the minimum, so the minimum is stored instead.
            Length incColumnWidth = column.Width + effectiveIncrease;
            column.SetWidth(incColumnWidth < minColumnSizeValue ? minColumnSizeValue : incColumnWidth);

            if (_columnWidths != null && columnIndex >= 0 && columnIndex < _columnWidths.Count)
            {
                // The cache stores the clamped width read back from the column, so the cache and
                // the model agree for this index.
                _columnWidths[columnIndex] = column.Width;
                if (updateStaticColumn)
                {
                    // The trailing entry receives the same increase without clamping, so it can
                    // move by a different amount than the column did after clamping.
                    incColumnWidth = _columnWidths[_columnWidths.Count - 1] + effectiveIncrease;
                    _columnWidths[_columnWidths.Count - 1] = incColumnWidth;
                }
            }
        }
        /// <summary>
        /// Mirrors `IncreaseRowsHeight` for columns: the parent-grid set path uses the width cache,
        /// and the fallback path resizes each column directly.
        /// </summary>
        void IGridAdapter.IncreaseColumnsWidth(ICollection columnsIndex, Length widthIncrease, Length minColumnSize)
        {
            if (columnsIndex == null || columnsIndex.Count == 0)
                return;

            if (IsParentGrid && _columnWidths != null)
            {
                // Returns null for indexes that do not map to a `MatrixColumn`, so the shared
                // helper can skip them.
                Func<int, GridRowColumn> getColumn = (index) =>
                {
                    MatrixColumn matrixColumn = ((IGridAdapter)this).GetComponentForColumn(index) as MatrixColumn;
                    if (matrixColumn == null)
                        return null;
                    return matrixColumn;
                };
                Func<GridRowColumn, Length> getColumnWidth = (column) =>
                {
                    MatrixColumn currentColumn = column as MatrixColumn;
                    if (currentColumn == null)
                        return Length.Empty;
                    return currentColumn.Width;
                };
                // The effective minimum width is the larger of the caller's value and the UI
                // minimum cell width.
                Length minColumnSizeValue = minColumnSize > (DesignerCultureService.GridUIMinCellSize.Width) ? minColumnSize : (DesignerCultureService.GridUIMinCellSize.Width);

                int minColumnIndex = columnsIndex.Cast<int>().Min();
                int maxColumnIndex = columnsIndex.Cast<int>().Max();
                // An index past the width cache cancels the whole resize.
                if (maxColumnIndex >= _columnWidths.Count)
                    return;
                // Shrinking a set that ends on the last cached column without starting at column
                // zero uses the true flag. A set ending before the last column uses false. Other
                // combinations do nothing.
                if (maxColumnIndex == _columnWidths.Count - 1 && minColumnIndex > 0 && widthIncrease.ToTwips() < 0)
                    DesignerUtilities.ResizeColumnsRowsSet(columnsIndex, widthIncrease, minColumnSize, minColumnSizeValue, true, getColumn, getColumnWidth, IncreaseColumnsWidthInternal);
                else if (maxColumnIndex < _columnWidths.Count - 1)
                    DesignerUtilities.ResizeColumnsRowsSet(columnsIndex, widthIncrease, minColumnSize, minColumnSizeValue, false, getColumn, getColumnWidth, IncreaseColumnsWidthInternal);
            }
            else
            {
                // Stops at the first index that is not a `MatrixColumn`, leaving earlier columns
                // already resized.
                foreach (int columnIndex in columnsIndex)
                {
                    if (!(((IGridAdapter)this).GetComponentForColumn(columnIndex) is MatrixColumn))
                        return;
                    IncreaseColumnsWidthInternal(columnIndex, widthIncrease, minColumnSize);
                }
            }
        }
        /// <summary>
        /// Sizing needs a control glyph whose behavior allows moving it. Only indexes below the
        /// row-grouping columns plus matrix columns are sizable, so the trailing cached width entry
        /// is excluded.
        /// </summary>
        bool IGridAdapter.CanSizeColumn(int columnIndex)
        {
            if (ControlGlyph == null || ControlGlyph.Behavior == null || !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                return false;
            return (columnIndex < ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count);
        }
        /// <summary>
        /// Same rule for rows: the glyph must be movable, and the index must fall within the
        /// column-grouping header rows plus the matrix rows.
        /// </summary>
        bool IGridAdapter.CanSizeRow(int rowIndex)
        {
            if (ControlGlyph == null || ControlGlyph.Behavior == null || !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                return false;
            return (rowIndex < ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count);
        }

        /// <summary>
        /// Replaces the content of one cell with `reportItem` and returns whether it was placed.
        /// Subtotal cells accept only a `TextBox`.
        /// </summary>
        bool IGridAdapter.AssignReportItemToCell(ReportItem reportItem, ReportCellRange cell)
        {
            if (reportItem == null || cell == null || cell.Designer == null)
                return false;
            if (cell.CellDesignation == ReportCellRange.Designation.Subtotal && !(reportItem is TextBox))
                return false;

            // The removal, destruction and insertion are grouped in one transaction; the `finally`
            // block ends it on every exit, including the early `return false` paths inside the
            // switch.
            StartTransaction();
            try
            {
                // The old designer is detached from `Controls` before its component is destroyed.
                this.Controls.Remove(cell.Designer);
                MatrixCellType cellType = GetCellType(cell);
                // `destroyAll` is true when the new item differs from the current one in type or
                // in name, and it is passed to `DestroyRecursively`.
                bool destroyAll = cell.Designer.Component.GetType() != reportItem.GetType() || ((cell.Designer.Component) as ReportItem).Name != reportItem.Name;
                DesignerUtilities.DestroyRecursively(GetDesignerHost(), (cell.Designer.Component) as ReportItem, null, destroyAll);
                ReportItemCollection reportItems;
                // Grid columns before `RowGroupings.Count` are row-group headers, and grid rows
                // before `ColumnGroupings.Count` are column-group headers. Example: with 2 row
                // groupings and 1 column grouping, a detail cell at row 3, column 4 maps to
                // `MatrixRows[2].MatrixCells[2]`.
                switch (cellType)
                {
                    case MatrixCellType.Corner:
                        reportItems = ReportItem.Corner.ReportItems;
                        break;
                    case MatrixCellType.DynamicColumnGroup:
                        {
                            // A dynamic column-group cell is identified by its grid row, which is
                            // the column grouping's level.
                            int index = cell.FirstRow;
                            reportItems = ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems;
                            break;
                        }
                    case MatrixCellType.DynamicRowGroup:
                        {
                            // A dynamic row-group cell is identified by its grid column, which is
                            // the row grouping's level.
                            int index = cell.FirstColumn;
                            reportItems = ReportItem.RowGroupings[index].DynamicRows.ReportItems;
                            break;
                        }
                    case MatrixCellType.StaticColumnGroup:
                        {
                            // The static column index is the grid column minus the row-grouping
                            // header columns. The grouping level is the grid row.
                            int index = cell.FirstColumn - ReportItem.RowGroupings.Count;
                            int row = cell.FirstRow;
                            if (ReportItem.ColumnGroupings[row].StaticColumns == null
                                || ReportItem.ColumnGroupings[row].StaticColumns.Count < index)
                                return false;
                            reportItems = ReportItem.ColumnGroupings[row].StaticColumns[index].ReportItems;
                            break;
                        }
                    case MatrixCellType.StaticRowGroup:
                        {
                            int index = cell.FirstColumn;
                            // The static row index is the grid row minus the column-grouping
                            // header rows. The grouping level is the grid column.
                            int row = cell.FirstRow - ReportItem.ColumnGroupings.Count;
                            if (ReportItem.RowGroupings[index].StaticRows == null
                                || ReportItem.RowGroupings[index].StaticRows.Count < row)
                                return false;
                            reportItems = ReportItem.RowGroupings[index].StaticRows[row].ReportItems;
                            break;
                        }
                    case MatrixCellType.Details:
                        {
                            int row = cell.FirstRow - ReportItem.ColumnGroupings.Count;
                            int column = cell.FirstColumn - ReportItem.RowGroupings.Count;
                            reportItems = ReportItem.MatrixRows[row].MatrixCells[column].ReportItems;
                            break;
                        }
                    default:
                        return false;
                }
                // The target collection is emptied first, so the cell ends up holding only the new
                // item.
                reportItems.Clear();
                // The item is sited with the designer host before it is added, so that
                // `GetDesigner` below can return its designer.
                DesignerUtilities.SiteReportComponent(GetDesignerHost(), reportItem);
                reportItems.Add(reportItem);
                ReportItemDesigner newDesigner = GetDesignerHost().GetDesigner(reportItem) as ReportItemDesigner;
                // The cell and the `Controls` collection are pointed at the new item's designer,
                // replacing the one removed above.
                cell.Designer = newDesigner;
                Controls.Add(newDesigner);
                // Refreshes the cached type description of the new item so its properties are
                // re-read.
                TypeDescriptor.Refresh(reportItem);
                ReinitializeRowAndColumn(cell);
            }
            finally
            {
                EndTransaction();
            }
            return true;
        }
        /// <summary>
        /// Handles a data field dropped on a cell. The `Default` direction binds the field into the
        /// existing text cell; any other direction inserts a new static row or column, or a new
        /// group, next to the cell.
        /// </summary>
        bool IGridAdapter.AssignDataToCell(DataObjectNavigator dataNavigator, ReportCellRange cell, ReportCellRange.DropInsertDirection direction)
        {
            if (cell == null)
                return false;
            // For an image cell the binding is adjusted, but the method still reports false.
            if (cell.Designer is ImageDesigner imageDesigner)
            {
                DesignerUtilities.AdjustDataBinding(imageDesigner, dataNavigator);
                return false;
            }

            TextItemDesigner textDesigner = cell.Designer as TextItemDesigner;
            // Only text cells accept the drop, and only when the navigator points at report data.
            if (textDesigner == null || dataNavigator == null || dataNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                return false;
            MatrixCellType cellType = GetCellType(cell);
            // `forCorner` is true for detail and corner cells and is passed on to `GetFieldValue`,
            // which also returns the raw expression, dataset name and field name used below.
            bool forCorner = cellType == MatrixCellType.Details || cellType == MatrixCellType.Corner;
            ExpressionInfo expr;
            ExpressionInfo fieldValue = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, forCorner, false, out expr, out string dataSetName, out string field);

            // `Default` direction: bind in place inside a transaction.
            if (direction == ReportCellRange.DropInsertDirection.Default)
            {
                StartTransaction();
                try
                {
                    // The matrix adopts the field's dataset only when it has none yet; an existing
                    // dataset name is kept.
                    if (string.IsNullOrEmpty(this.ReportItem.DataSetName))
                        this.SetShadowProperty(nameof(this.ReportItem.DataSetName), dataSetName);
                    if (cellType == MatrixCellType.DynamicColumnGroup)
                    {
                        var grouping = ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns.Grouping;
                        if (grouping != null)
                        {
                            var groupExpressions = grouping.GroupExpressions;
                            // The group expression is replaced only when the grouping has none, or
                            // a single empty one. An existing group expression is left alone, but
                            // the cell's value is still rebound below.
                            if (groupExpressions == null || groupExpressions.Count == 0 || (groupExpressions.Count == 1 && DesignerUtilities.IsEmptyExpression(groupExpressions[0])))
                            {
                                grouping.Name = GetDefaultColumnGroupName((string)expr);
                                // When `GroupExpressions` is null, only the grouping name changes.
                                if (groupExpressions != null)
                                {
                                    groupExpressions.Clear();
                                    groupExpressions.Add(fieldValue);
                                }
                            }
                        }
                    }
                    else if (cellType == MatrixCellType.DynamicRowGroup)
                    {
                        var grouping = ReportItem.RowGroupings[cell.FirstColumn].DynamicRows.Grouping;
                        if (grouping != null)
                        {
                            var groupExpressions = grouping.GroupExpressions;
                            if (groupExpressions == null || groupExpressions.Count == 0 || (groupExpressions.Count == 1 && DesignerUtilities.IsEmptyExpression(groupExpressions[0])))
                            {
                                grouping.Name = GetDefaultColumnGroupName((string)expr);
                                if (groupExpressions != null)
                                {
                                    groupExpressions.Clear();
                                    groupExpressions.Add(fieldValue);
                                }
                            }
                        }
                    }

                    // The cell's value and data element name are set through shadow properties,
                    // using the field value and field name from `GetFieldValue`.
                    textDesigner.SetShadowProperty(nameof(textDesigner.ReportItem.Value), fieldValue);
                    textDesigner.SetShadowProperty(nameof(textDesigner.ReportItem.DataElementName), field);
                }
                finally
                {
                    EndTransaction();
                }
                return true;
            }
            // For a detail cell, `Left`/`Right` inserts a static column and `Top`/`Bottom` inserts
            // a static row. The "after" side adds one to the index. Example: dropping to the right
            // of detail column 1 inserts at column 2.
            if (cellType == MatrixCellType.Details)
            {
                int column = cell.FirstColumn - ReportItem.RowGroupings.Count;
                int row = cell.FirstRow - ReportItem.ColumnGroupings.Count;
                if (direction == ReportCellRange.DropInsertDirection.Left || direction == ReportCellRange.DropInsertDirection.Right)
                {
                    InsertStaticColumn(direction == ReportCellRange.DropInsertDirection.Left ? column : column + 1, expr, row, fieldValue, dataSetName);
                }
                else
                {
                    InsertStaticRow(direction == ReportCellRange.DropInsertDirection.Top ? row : row + 1, expr, column, fieldValue, dataSetName);
                }
            }
            else if ((cellType == MatrixCellType.DynamicColumnGroup || cellType == MatrixCellType.StaticColumnGroup))
            {
                // On a column-group header, `Top` inserts a column grouping at the cell's level,
                // and any other direction inserts it one level below.
                InsertColumnGroup(direction == ReportCellRange.DropInsertDirection.Top ? cell.FirstRow : cell.FirstRow + 1, fieldValue, expr, dataSetName, true);
            }
            else if ((cellType == MatrixCellType.DynamicRowGroup || cellType == MatrixCellType.StaticRowGroup))
            {
                // On a row-group header, `Left` inserts a row grouping at the cell's level, and
                // any other direction inserts it one level to the right.
                InsertRowGroup(direction == ReportCellRange.DropInsertDirection.Left ? cell.FirstColumn : cell.FirstColumn + 1, fieldValue, expr, dataSetName, true);
            }
            return true;
        }
        /// <summary>
        /// Chooses where a dragged field would go, based on cell type, pointer position and the
        /// previous pointer position.
        /// </summary>
        ReportCellRange.DropInsertDirection IGridAdapter.GetDropInsertDirection(ReportCellRange cell, Point point, Point prevPoint)
        {
            MatrixCellType cellType = GetCellType(cell);
            // Corner cells, non-text cells and text cells with an empty value are bound in place
            // rather than getting an insertion.
            if (cellType == MatrixCellType.Corner)
                return ReportCellRange.DropInsertDirection.Default;
            TextItemDesigner textDesigner = cell.Designer as TextItemDesigner;
            if (textDesigner == null || DesignerUtilities.IsEmptyExpression(textDesigner.ReportItem.Value))
                return ReportCellRange.DropInsertDirection.Default;

            if (cellType == MatrixCellType.DynamicColumnGroup || cellType == MatrixCellType.StaticColumnGroup)
            {
                // For column-group cells the glyph is split into top and bottom halves. Example:
                // for a cell 20 pixels tall, a point in the first 10 rows gives `Top` and anything
                // lower gives `Bottom`.
                Rectangle rect = new Rectangle(textDesigner.ControlGlyph.Bounds.Location, new Size(textDesigner.ControlGlyph.Bounds.Width, textDesigner.ControlGlyph.Bounds.Height / 2));
                return rect.Contains(point) ? ReportCellRange.DropInsertDirection.Top : ReportCellRange.DropInsertDirection.Bottom;
            }
            if (cellType == MatrixCellType.DynamicRowGroup || cellType == MatrixCellType.StaticRowGroup)
            {
                // For row-group cells the glyph is split into left and right halves.
                Rectangle rect = new Rectangle(textDesigner.ControlGlyph.Bounds.Location, new Size(textDesigner.ControlGlyph.Bounds.Width / 2, textDesigner.ControlGlyph.Bounds.Height));
                return rect.Contains(point) ? ReportCellRange.DropInsertDirection.Left : ReportCellRange.DropInsertDirection.Right;
            }

            // For detail cells with a moving pointer, the axis with the larger movement wins.
            // Example: from (10,10) to (15,12), dx 5 > dy 2 and X grew, so `Right`. A tie falls
            // through to the vertical test.
            if (!prevPoint.IsEmpty && prevPoint != point)
            {
                if (Math.Abs(point.X - prevPoint.X) > Math.Abs(point.Y - prevPoint.Y))
                {
                    return point.X <= prevPoint.X ? ReportCellRange.DropInsertDirection.Left : ReportCellRange.DropInsertDirection.Right;
                }

                return point.Y <= prevPoint.Y ? ReportCellRange.DropInsertDirection.Top : ReportCellRange.DropInsertDirection.Bottom;
            }

            // Without usable movement, the nearest edge decides.
            int offsetFromLeft = point.X - textDesigner.ControlGlyph.Bounds.Left;
            int offsetFromRight = textDesigner.ControlGlyph.Bounds.Right - point.X;
            int offsetFromHorizontalEdge = Math.Min(offsetFromLeft, offsetFromRight);

            int offsetFromTop = point.Y - textDesigner.ControlGlyph.Bounds.Top;
            int offsetFromBottom = textDesigner.ControlGlyph.Bounds.Bottom - point.Y;
            int offsetFromVerticalEdge = Math.Min(offsetFromTop, offsetFromBottom);
            // Example: in a 100×20 cell, a point 30 from the left and 5 from the top has a
            // horizontal distance of 30 and a vertical distance of 5, so the vertical branch runs
            // and gives `Top`. Equal distances go to the vertical branch.
            if (offsetFromHorizontalEdge < offsetFromVerticalEdge)
            {
                return point.X - textDesigner.ControlGlyph.Bounds.Left <= textDesigner.ControlGlyph.Bounds.Right - point.X ? ReportCellRange.DropInsertDirection.Left : ReportCellRange.DropInsertDirection.Right;
            }
            return point.Y - textDesigner.ControlGlyph.Bounds.Top <= textDesigner.ControlGlyph.Bounds.Bottom - point.Y ? ReportCellRange.DropInsertDirection.Top : ReportCellRange.DropInsertDirection.Bottom;
        }
        /// <summary>
        /// Collects the selected cells and the indexes of selected columns and rows into a
        /// `GridSelection`.
        /// </summary>
        GridSelection IGridAdapter.GetSelection()
        {
            List<ReportCellRange> selectedCells = new List<ReportCellRange>();
            foreach (ReportCellRange cell in ((IGridAdapter)this).Cells)
            {
                if (cell == null || cell.Designer == null || cell.Designer.Component == null)
                    continue;
                // A cell counts as selected when either its designer's component or its designated
                // item is selected.
                if (!SelectionService.GetComponentSelected(cell.Designer.Component) && (cell.DesignatedItem == null || !SelectionService.GetComponentSelected(cell.DesignatedItem)))
                    continue;
                selectedCells.Add(cell);
            }

            List<int> columns = new List<int>();
            // Column indexes run over the cached widths, and row indexes over the cached heights;
            // an index is taken when its row or column component is selected.
            for (int i = 0; i < ((IGridAdapter)this).ColumnWidths.Count; i++)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForColumn(i)))
                    columns.Add(i);
            }
            List<int> rows = new List<int>();
            for (int i = 0; i < ((IGridAdapter)this).RowHeights.Count; i++)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForRow(i)))
                    rows.Add(i);
            }
            List<ReportCellRange> columnRowSelectedCells = null;
            // For FPL reports, every cell in a selected column or row is added as well. The
            // combined list is then reduced to distinct, non-null cells whose item passes
            // `IsDataRegionEx`.
            if (DesignerUtilities.IsFplReport(Component))
            {
                List<ReportCellRange> newSelectedCells = new List<ReportCellRange>(selectedCells);
                // Each selected column is expanded to one cell per entry of `_matrixRows`, and
                // each selected row to one cell per entry of `_matrixColumns`; `Distinct` drops
                // cells reached through both.
                newSelectedCells.AddRange(columns.SelectMany(column => _matrixRows.Select((_, row) => cells.GetCell(row, column))));
                newSelectedCells.AddRange(rows.SelectMany(row => _matrixColumns.Select((_, column) => cells.GetCell(row, column))));
                columnRowSelectedCells = newSelectedCells.Distinct().Where(c => c != null && DesignerUtilities.IsDataRegionEx(c.Designer.ReportItem)).ToList();
            }

            // `columnRowSelectedCells` stays null for reports that are not FPL reports.
            return new GridSelection(selectedCells, rows, columns, columnRowSelectedCells);
        }
    }
}

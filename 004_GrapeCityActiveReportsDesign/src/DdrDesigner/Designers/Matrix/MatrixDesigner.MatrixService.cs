/*
 * Handles the matrix designer's side of grid editing: resizing rows and columns, saying which ones
 * may be resized, putting a report item into a cell, binding a dragged data field to a cell, and
 * picking where a drop should insert. In grid coordinates, the first RowGroupings.Count columns
 * hold row-group headers and the matrix columns follow them. Likewise, the first
 * ColumnGroupings.Count rows hold column-group headers and the matrix rows follow them. The cached
 * _rowHeights and _columnWidths lists are shared by the resize paths. GetDropInsertDirection
 * returns the direction values that AssignDataToCell acts on, and the model changes in both Assign
 * methods run inside StartTransaction/EndTransaction.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{

    [ToolboxItem(false)]
    public sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Changes the height of the given rows by the given amount.
        /// </summary>
        /// <param name="rows">Indexes of the rows</param>
        /// <param name="height">The height to add</param>
        /// <param name="minHeight">The minimum height of the rows</param>

        void IGridAdapter.IncreaseRowsHeight(ICollection rows, Length height, Length minHeight)
        {
            // 如果集合中不含任何元素了，不作处理
            if (rows == null || rows.Count == 0)
                return;
            // When this matrix is a parent grid and row heights are cached, the whole set is
            // resized through DesignerUtilities.ResizeColumnsRowsSet, and the per-row loop further
            // down is skipped.
            if(IsParentGrid)
            {
                //没有高度就不做改变啦
                if (_rowHeights != null)
                {
                    // Maps a grid row index to its MatrixRow, or null when the component at that
                    // row is not a matrix row.
                    Func<int, GridRowColumn> getComponent = (int row) =>
                    {
                        MatrixRow matrixRow = ((IGridAdapter)this).GetComponentForRow(row) as MatrixRow;
                        if (matrixRow == null)
                            return null;
                        return matrixRow;
                    };
                    // Reads a row's current height, or Length.Empty for anything that is not a
                    // MatrixRow.
                    Func<GridRowColumn, Length> getSize = (GridRowColumn gridRowColumn) =>
                    {
                        MatrixRow matrixRow = gridRowColumn as MatrixRow;
                        if (matrixRow == null)
                            return Length.Empty;
                        return matrixRow.Height;
                    };
                    // The floor is the larger of the caller's minimum and the culture's minimum
                    // grid cell height. For example, if minHeight is below
                    // GridUIMinCellSize.Height, the cell-size height is used.
                    Length sizeMinimal = minHeight > DesignerCultureService.GridUIMinCellSize.Height ? minHeight : DesignerCultureService.GridUIMinCellSize.Height;
                    int minIndex = rows.Cast<int>().Min();
                    int maxIndex = rows.Cast<int>().Max();
                    // If any index lies past the cached height list, nothing is resized.
                    if (maxIndex < _rowHeights.Count)
                    {
                        // Only a shrink (negative twips) of a set that ends on the last cached row
                        // and does not start at row 0 takes the path that passes true. If the set
                        // ends on the last row but starts at 0, or the change is not negative,
                        // neither branch runs and nothing changes.
                        if(maxIndex == _rowHeights.Count-1&&minIndex>0 && height.ToTwips() < 0) {
                            DesignerUtilities.ResizeColumnsRowsSet(rows, height, minHeight, sizeMinimal, true, getComponent, getSize, IncreaseRowHeightInternal);
                        }
                        else if (maxIndex < _rowHeights.Count - 1) {
                            DesignerUtilities.ResizeColumnsRowsSet(rows, height, minHeight, sizeMinimal, false, getComponent, getSize, IncreaseRowHeightInternal);
                        }
                    }
                    // Returns even when neither branch ran, so the fallback loop never runs once
                    // the height cache exists.
                    return;
                }
            }
            // Fallback path: each row is changed on its own. The loop stops at the first index
            // that is not a MatrixRow, so rows earlier in the collection keep their new heights.
            foreach (int row in rows)
            {
                if (!(((IGridAdapter)this).GetComponentForRow(row) is MatrixRow))
                {
                    // 如果在里面找不到，就不要算了
                    return;
                }
                IncreaseRowHeightInternal(row, height, minHeight);
            }
        }

        /// <summary>
        /// Changes the width of the given column by the given amount.
        /// </summary>
        /// <param name="column">Index of the column</param>
        /// <param name="width">The width to add</param>
        /// <param name="minWidth">the minimum width of the column</param>
        private void IncreaseColumnsWidthInternal(int column, Length width, Length minWidth)
        {
            // An index that does not resolve to a MatrixColumn, such as a row-group header column,
            // is left unchanged.
            MatrixColumn component = ((IGridAdapter)this).GetComponentForColumn(column) as MatrixColumn;
            if (component == null)
                return;
            Length sizeMinimal = minWidth > DesignerCultureService.GridUIMinCellSize.Width ? minWidth : DesignerCultureService.GridUIMinCellSize.Width;
            // 缩小大小时，向右扩展，避免出现格子超出边界情况
            bool IsEdge = false;
            // This applies when the cache holds more entries than row-group columns plus matrix
            // columns, and the target is a matrix column other than the final cached entry. In
            // that case the final entry also takes the change.
            if (_columnWidths != null && _columnWidths.Count > ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count && column >= ReportItem.RowGroupings.Count&&column< _columnWidths.Count-1)
            {
                if(minWidth >= Length.Zero)
                {
                    // Halves the change when minWidth is not negative, and keeps the original
                    // unit. For example, +200 twips becomes +100 on this column and +100 on the
                    // final cached entry.
                    width = Length.FromTwips(width.ToTwips() / 2f, width.OriginalUnit);
                }
                IsEdge = true;
            }
                // The new width is clamped up to the floor, so a large negative change cannot make
                // the column narrower than the minimum cell width.
                Length sizeNew = component.Width + width;
            component.SetWidth(sizeNew < sizeMinimal ? sizeMinimal : sizeNew);
            // Keeps the cached width in step with the model column, but only for an index inside
            // the cache.
            if (_columnWidths != null && column >= 0 && column < _columnWidths.Count)
            {
                _columnWidths[column] = component.Width;
                if (IsEdge)
                {
                    // The final entry gets the (possibly halved) change as given, not the clamped
                    // difference applied to the column.
                    sizeNew = _columnWidths[_columnWidths.Count - 1] + width;
                    _columnWidths[_columnWidths.Count - 1] = sizeNew;
                }
            }
        }

        /// <summary>
        /// Mirrors IncreaseRowsHeight for columns, using _columnWidths and
        /// IncreaseColumnsWidthInternal.
        /// </summary>
        void IGridAdapter.IncreaseColumnsWidth(ICollection columns, Length width, Length minWidth)
        {
            // 如果集合中不含任何元素了，不作处理
            if (columns == null || columns.Count == 0)
                return;
            if(IsParentGrid)
            {
                //没有长度就不变
                if (_columnWidths != null)
                {
                    // The lambda's argument is a grid column index, despite its name.
                    Func<int, GridRowColumn> getComponent = (int row) =>
                    {
                        MatrixColumn matrixColumn = ((IGridAdapter)this).GetComponentForColumn(row) as MatrixColumn;
                        if (matrixColumn == null)
                            return null;
                        return matrixColumn;
                    };
                    Func<GridRowColumn, Length> getSize = (GridRowColumn gridRowColumn) =>
                    {
                        MatrixColumn matrixColumn = gridRowColumn as MatrixColumn;
                        if (matrixColumn == null)
                            return Length.Empty;
                        return matrixColumn.Width;
                    };
                    Length sizeMinimal = minWidth > DesignerCultureService.GridUIMinCellSize.Width ? minWidth : DesignerCultureService.GridUIMinCellSize.Width;
                    int minIndex = columns.Cast<int>().Min();
                    int maxIndex = columns.Cast<int>().Max();
                    // Any index past the cached width list stops the whole resize.
                    if (maxIndex < _columnWidths.Count)
                    {
                        // A shrink that ends on the last cached column and does not start at
                        // column 0 passes true. Other sets that reach the last column are ignored.
                        if(maxIndex == _columnWidths.Count - 1&&minIndex>0 && width.ToTwips() < 0)
                        {
                            // 缩小大小时，向右扩展，避免出现格子超出边界情况
                            DesignerUtilities.ResizeColumnsRowsSet(columns, width, minWidth, sizeMinimal, true, getComponent, getSize, IncreaseColumnsWidthInternal);
                        }
                        else if (maxIndex < _columnWidths.Count - 1)
                        {
                            // Sets that stay before the last cached column resize with false,
                            // whether they grow or shrink.
                            DesignerUtilities.ResizeColumnsRowsSet(columns, width, minWidth, sizeMinimal, false, getComponent, getSize, IncreaseColumnsWidthInternal);
                        }
                    }
                    // Leaving here keeps the per-column loop below from applying the same change a
                    // second time.
                    return;
                }
            }
            // Stops at the first index without a MatrixColumn, and columns already handled keep
            // their change.
            foreach (int column in columns)
            {
                if (!(((IGridAdapter)this).GetComponentForColumn(column) is MatrixColumn))
                {
                    // 如果找不到就不要算了
                    return;
                }
                IncreaseColumnsWidthInternal(column, width, minWidth);
            }
        }

        /// <summary>
        /// Sizing is refused unless the control glyph exists and its behavior allows the glyph to
        /// move.
        /// </summary>
        bool IGridAdapter.CanSizeColumn(int columnIndex)
        {
            if (ControlGlyph == null || ControlGlyph.Behavior == null || !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                return false;

            // Only header columns and matrix columns can be sized. For example, with 2 row
            // groupings and 3 matrix columns, indices 0–4 are sizable and 5 is not.
            return columnIndex < (ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count);
        }

        bool IGridAdapter.CanSizeRow(int rowIndex)
        {
            if (ControlGlyph == null || ControlGlyph.Behavior == null || !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                return false;

            // Same rule for rows: column-group header rows plus matrix rows are sizable, and any
            // index past them is not.
            return rowIndex < (ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count);
        }

        bool IGridAdapter.AssignReportItemToCell(ReportItem component, GridCell location)
        {
            // A cell with no designer cannot be replaced, so the request is rejected before any
            // change is made.
            if (component == null || location == null || location.Designer == null)
                return false;
            // Subtotal cells accept only text boxes.
            if (location.CellDesignation == GridCell.Designation.Subtotal && !(component is PageReportModel.TextBox))
                return false;
            // Everything from here through ReinitializeRowAndColumn is one transaction. The
            // finally block ends it even when a static index check below returns false.
            StartTransaction();
            try
            {
                // The old cell designer is detached and its component destroyed before the target
                // collection is located. A false return from the switch therefore happens after
                // the old content is gone.
                Controls.Remove(location.Designer);

                MatrixCellType ct = GetCellType(location);
                // The last argument to DestroyRecursively is true when the new item differs from
                // the old one in type or in Name.
                bool isNewComponentType = location.Designer.Component.GetType() != component.GetType() ||
                    (location.Designer.Component as ReportItem).Name != component.Name;
                // clear cell
                DesignerUtilities.DestroyRecursively(GetDesignerHost(), location.Designer.Component as ReportItem, null, isNewComponentType);

                int rowIdx, colIdx;
                ReportItemCollection items;
                // Picks the ReportItems collection that owns the cell, converting grid coordinates
                // into model indexes for each cell type.
                switch (ct)
                {
                    case MatrixCellType.Corner:
                        items = ReportItem.Corner.ReportItems;
                        break;
                    case MatrixCellType.DynamicColumnGroup:
                        // For a dynamic column group, the grid row is the column-grouping index
                        // itself, because header rows come first.
                        rowIdx = location.FirstRow;
                        items = ReportItem.ColumnGroupings[rowIdx].DynamicColumns.ReportItems;
                        break;
                    case MatrixCellType.DynamicRowGroup:
                        colIdx = location.FirstColumn;
                        items = ReportItem.RowGroupings[colIdx].DynamicRows.ReportItems;
                        break;
                    case MatrixCellType.StaticColumnGroup:
                        // Static columns sit after the row-group header columns, so the grid
                        // column is shifted back by RowGroupings.Count. For example, 2 row
                        // groupings and FirstColumn 3 give static column 1.
                        colIdx = location.FirstColumn - ReportItem.RowGroupings.Count;
                        rowIdx = location.FirstRow;
                        // Returns false when the grouping has no static column at the computed
                        // index.
                        if (ReportItem.ColumnGroupings[rowIdx].StaticColumns == null ||
                            ReportItem.ColumnGroupings[rowIdx].StaticColumns.Count <= colIdx)
                            return false;
                        items = ReportItem.ColumnGroupings[rowIdx].StaticColumns[colIdx].ReportItems;
                        break;
                    case MatrixCellType.StaticRowGroup:
                        colIdx = location.FirstColumn;
                        // Static rows sit below the column-group header rows, so the grid row is
                        // shifted up by ColumnGroupings.Count.
                        rowIdx = location.FirstRow - ReportItem.ColumnGroupings.Count;
                        if (ReportItem.RowGroupings[colIdx].StaticRows == null ||
                            ReportItem.RowGroupings[colIdx].StaticRows.Count <= rowIdx)
                            return false;
                        items = ReportItem.RowGroupings[colIdx].StaticRows[rowIdx].ReportItems;
                        break;
                    case MatrixCellType.Details:
                        // Both axes are shifted. For example, with 1 column grouping and 2 row
                        // groupings, grid cell (3,4) maps to MatrixRows[2].MatrixCells[2].
                        rowIdx = location.FirstRow - ReportItem.ColumnGroupings.Count;
                        colIdx = location.FirstColumn - ReportItem.RowGroupings.Count;
                        items = ReportItem.MatrixRows[rowIdx].MatrixCells[colIdx].ReportItems;
                        break;
                    default:
                        return false;
                }

                // A cell holds a single item: the collection is emptied, then the new component is
                // sited in the host and added.
                items.Clear();
                DesignerUtilities.SiteReportComponent(GetDesignerHost(), component);
                items.Add(component);
                // The designer the host created for the new component replaces the old one in the
                // cell and in Controls.
                ReportItemDesigner designer = GetDesignerHost().GetDesigner(component) as ReportItemDesigner;
                location.Designer = designer;
                Controls.Add(designer);
                TypeDescriptor.Refresh(component);
                // Refreshes property descriptors, then rebuilds the cell's row and column from the
                // new content.
                ReinitializeRowAndColumn(location);
            }
            finally
            {
                EndTransaction();
            }

            return true;
        }

        bool IGridAdapter.AssignDataToCell(DataObjectNavigator dataObject, GridCell location, GridCell.DropInsertDirection direct)
        {
            if (location == null)
                return false;

            // For an image cell the binding is adjusted in place, but false is still returned.
            if (location.Designer is ImageDesigner)
            {
                // for image only table element can be assigned
                DesignerUtilities.AdjustDataBinding(location.Designer, dataObject);
                return false;
            }
            // textboxes only in the cell
            if (!(location.Designer is TextItemDesigner textBox) ||
                dataObject == null ||
                dataObject.ObjectCategory != DataObjectNavigator.Category.ReportData)
                return false;

            // Detail and corner cells receive a value expression, and header cells receive a
            // grouping-style expression. The flag tells GetFieldValue which kind to build.
            MatrixCellType cellType = GetCellType(location);
            bool isValueBoxAssignment = cellType == MatrixCellType.Details ||
                cellType == MatrixCellType.Corner;
            ExpressionInfo expr = DesignerUtilities.GetFieldValue(ReportItem, dataObject, isValueBoxAssignment, false,
                out ExpressionInfo origExpresion, out string datasetName, out string dataElementName);
            // Default direction binds the field to the existing text box. Any other direction
            // inserts new structure instead.
            if (direct == GridCell.DropInsertDirection.Default)
            {
                // 拖拽字段时将组的Name设置为与字段名相同
                StartTransaction();
                try
                {
                    // dataset was defined by it's first data binding
                    if (string.IsNullOrEmpty(ReportItem.DataSetName))
                        SetShadowProperty(nameof(ReportItem.DataSetName), datasetName);
                    // A dynamic group takes the field as its group expression and a derived name
                    // only while its expressions are missing, empty, or a single empty expression,
                    // so a group that already has an expression is left unchanged.
                    if (cellType == MatrixCellType.DynamicColumnGroup)
                    {
                        Grouping dynamicGrouping = ReportItem.ColumnGroupings[location.FirstRow].DynamicColumns.Grouping;
                        if (dynamicGrouping != null)
                        {
                            ExpressionInfoCollection expressionInfos = dynamicGrouping.GroupExpressions;
                            if (expressionInfos == null || expressionInfos.Count == 0 || (expressionInfos.Count == 1 && DesignerUtilities.IsEmptyExpression(expressionInfos[0])))
                            {
                                // When GroupExpressions is null, the name is still set but no
                                // expression is added.
                                dynamicGrouping.Name = GetDefaultColumnGroupName((string)origExpresion);
                                if (expressionInfos != null)
                                {
                                    expressionInfos.Clear();
                                    expressionInfos.Add(expr);
                                }
                            }
                        }
                    }
                    else if (cellType == MatrixCellType.DynamicRowGroup)
                    {
                        Grouping dynamicGrouping = ReportItem.RowGroupings[location.FirstColumn].DynamicRows.Grouping;
                        if (dynamicGrouping != null)
                        {
                            ExpressionInfoCollection expressionInfos = dynamicGrouping.GroupExpressions;
                            if (expressionInfos == null || expressionInfos.Count == 0 || (expressionInfos.Count == 1 && DesignerUtilities.IsEmptyExpression(expressionInfos[0])))
                            {
                                // Row groups derive their name through the same
                                // GetDefaultColumnGroupName call as column groups.
                                dynamicGrouping.Name = GetDefaultColumnGroupName((string)origExpresion);
                                if (expressionInfos != null)
                                {
                                    expressionInfos.Clear();
                                    expressionInfos.Add(expr);
                                }
                            }
                        }
                    }
                    // The text box value and data element name are set in every default-direction
                    // case, inside the same transaction.
                    textBox.SetShadowProperty("Value", expr);
                    textBox.SetShadowProperty("DataElementName", dataElementName);
                }
                finally
                {
                    EndTransaction();
                }


                return true;
            }
            // insert new row/column
            if (cellType == MatrixCellType.Details)
            {
                // Converts the grid cell to its matrix row and column by removing the header rows
                // and header columns.
                int row = location.FirstRow - ReportItem.ColumnGroupings.Count;
                int col = location.FirstColumn - ReportItem.RowGroupings.Count;
                // Left inserts a static column before the cell and Right after it. Top inserts a
                // static row before and Bottom after it.
                if (direct == GridCell.DropInsertDirection.Left || direct == GridCell.DropInsertDirection.Right)
                    InsertStaticColumn(direct == GridCell.DropInsertDirection.Left ? col : col + 1,
                        origExpresion, row, expr, datasetName);
                else
                    InsertStaticRow(direct == GridCell.DropInsertDirection.Top ? row : row + 1,
                        origExpresion, col, expr, datasetName);
            }
            else if (cellType == MatrixCellType.DynamicColumnGroup || cellType == MatrixCellType.StaticColumnGroup)
                InsertColumnGroup(direct == GridCell.DropInsertDirection.Top ? location.FirstRow : location.FirstRow + 1, expr, origExpresion, datasetName, true);
            else if (cellType == MatrixCellType.DynamicRowGroup || cellType == MatrixCellType.StaticRowGroup)
                InsertRowGroup(direct == GridCell.DropInsertDirection.Left ? location.FirstColumn : location.FirstColumn + 1, expr, origExpresion, datasetName, true);

            // Corner cells and other cell types with a non-default direction insert nothing, yet
            // still report success.
            return true;
        }

        /// <summary>
        /// Chooses the insert direction from the pointer position inside the target cell's glyph
        /// bounds.
        /// </summary>
        GridCell.DropInsertDirection IGridAdapter.GetDropInsertDirection(GridCell location, Point dragPoint, Point ctrlPoint)
        {
            GridCell.DropInsertDirection res = GridCell.DropInsertDirection.Default;
            MatrixCellType cType = GetCellType(location);
            // Corner cells, non-text cells and text cells with an empty value always get Default,
            // which means bind rather than insert.
            if (cType == MatrixCellType.Corner)
                return res;
            if (!(location.Designer is TextItemDesigner designer) || DesignerUtilities.IsEmptyExpression(designer.ReportItem.Value))
                return res;

            // Column-group headers only split vertically: the top half of the glyph gives Top and
            // the rest gives Bottom.
            if (cType == MatrixCellType.DynamicColumnGroup || cType == MatrixCellType.StaticColumnGroup)
            {
                Rectangle rc = new Rectangle(designer.ControlGlyph.Bounds.Location,
                             new Size(designer.ControlGlyph.Bounds.Width, designer.ControlGlyph.Bounds.Height / 2));
                if (rc.Contains(dragPoint))
                    res = GridCell.DropInsertDirection.Top;
                else
                    res = GridCell.DropInsertDirection.Bottom;
                return res;
            }
            // Row-group headers only split horizontally: the left half gives Left and the rest
            // gives Right.
            if (cType == MatrixCellType.DynamicRowGroup || cType == MatrixCellType.StaticRowGroup)
            {
                Rectangle rc = new Rectangle(designer.ControlGlyph.Bounds.Location,
                             new Size(designer.ControlGlyph.Bounds.Width / 2, designer.ControlGlyph.Bounds.Height));
                if (rc.Contains(dragPoint))
                    res = GridCell.DropInsertDirection.Left;
                else
                    res = GridCell.DropInsertDirection.Right;
                return res;
            }
            // With a distinct reference point, the direction follows the larger axis of
            // displacement from that point to the drag point, and ties go to the vertical axis.
            if (ctrlPoint != Point.Empty && ctrlPoint != dragPoint)
            {
                if (Math.Abs(dragPoint.X - ctrlPoint.X) > Math.Abs(dragPoint.Y - ctrlPoint.Y))
                {
                    if (dragPoint.X <= ctrlPoint.X)
                        return GridCell.DropInsertDirection.Left;
                    else
                        return GridCell.DropInsertDirection.Right;
                }
                else if (dragPoint.Y <= ctrlPoint.Y)
                    return GridCell.DropInsertDirection.Top;
                else
                    return GridCell.DropInsertDirection.Bottom;
            }
            // Otherwise the nearest edge wins. delta is the distance to the nearer side edge and v
            // the distance to the nearer top or bottom edge. For bounds 0–100 by 0–40, the point
            // (10,20) gives delta 10 and v 20, so Left.
            int delta = Math.Min(dragPoint.X - designer.ControlGlyph.Bounds.Left,
                            designer.ControlGlyph.Bounds.Right - dragPoint.X);
            int v = Math.Min(dragPoint.Y - designer.ControlGlyph.Bounds.Top,
                designer.ControlGlyph.Bounds.Bottom - dragPoint.Y);
            // Equal distances fall through to the vertical choice, and within each axis a tie goes
            // to Left or Top.
            if (delta < v)
            {
                if (dragPoint.X - designer.ControlGlyph.Bounds.Left <= designer.ControlGlyph.Bounds.Right - dragPoint.X)
                    return GridCell.DropInsertDirection.Left;
                else
                    return GridCell.DropInsertDirection.Right;
            }
            // For example, the point (50,5) in the same bounds has v 5, which is less than delta
            // 50, so Top.
            if (dragPoint.Y - designer.ControlGlyph.Bounds.Top <= designer.ControlGlyph.Bounds.Bottom - dragPoint.Y)
                return GridCell.DropInsertDirection.Top;
            else
                return GridCell.DropInsertDirection.Bottom;
        }
    }
}

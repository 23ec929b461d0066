/*
 * Resizes, validates and fills matrix grid cells for the grid adapter interface that the designer
 * surface calls. Row and column resizes write new sizes into the MatrixRow and MatrixColumn
 * components and keep the cached _rowHeights and _columnWidths lists in step with them. Grid
 * coordinates map to the matrix model by treating the first ColumnGroupings.Count grid rows and
 * the first RowGroupings.Count grid columns as group headers, so detail and static indices are
 * found by subtracting those counts. Edits that rebuild a cell's content are wrapped in
 * StartTransaction/EndTransaction, and drops first pick an insert direction, which then decides
 * whether data is bound in place or a new static row, column or grouping is inserted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Coordination;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs.MatrixSetup;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs.QueryDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Views;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DDrDesigner.Tools.MatrixSetup;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
    using Converters;
    using FixedPage;
    using GrapeCity.Enterprise.Data.Expressions;
    using Visitors;
    using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class MatrixDesigner : GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        void IGridAdapter.IncreaseRowsHeight(ICollection selectedRows, Length adjustLength, Length minLength)
        {
            // An empty or null selection leaves every size untouched.
            if (selectedRows == null || selectedRows.Count == 0)
            {
                return;
            }

            //check for distribute from ui and do the processing
            if (IsParentGrid)
            {
                // When _rowHeights is null, control falls through to the per-row loop below
                // instead of the set-based resize.
                if (_rowHeights != null)
                {
                    // Maps a grid row index to its MatrixRow; group header rows and other non-row
                    // components yield null.
                    Func<int, GridRowColumn> func = (index) =>
                    {
                        var component = ((IGridAdapter)this).GetComponentForRow(index) as MatrixRow;
                        if (component == null)
                        {
                            return null;
                        }
                        return component;
                    };

                    // Reads the current height of a row component, giving Length.Empty for
                    // anything that is not a MatrixRow.
                    Func<GridRowColumn, Length> getSizeFunc = (component) =>
                    {
                        var matrixRow = component as MatrixRow;
                        if (matrixRow == null)
                        {
                            return Length.Empty;
                        }
                        return matrixRow.Height;
                    };

                    // The effective floor is the larger of the caller's minimum and the UI minimum
                    // cell height.
                    var adjustMinValue = minLength > DesignerCultureService.GridUIMinCellSize.Height ? minLength : DesignerCultureService.GridUIMinCellSize.Height;
                    var minIndex = selectedRows.Cast<int>().Min();
                    var maxIndex = selectedRows.Cast<int>().Max();

                    // A selection reaching past the cached heights is ignored entirely rather than
                    // partly applied.
                    if (maxIndex >= this._rowHeights.Count)
                    {
                        return;
                    }

                    // Shrinking a selection that ends on the last row and does not start at row 0
                    // uses the set resize with the flag set to true. For example, rows 2..4 of 5
                    // shrunk by 100 twips take this path.
                    if (maxIndex == this._rowHeights.Count - 1 && minIndex > 0 && adjustLength.ToTwips() < 0)
                    {
                        DesignerHelper.ResizeColumnsRowsSet(selectedRows, adjustLength, minLength, adjustMinValue, true, func, getSizeFunc, this.IncreaseRowHeightInternal);
                        return;
                    }

                    // Selections that stop before the last row use the set resize with the flag
                    // set to false. A selection that includes the last row and is growing, or that
                    // starts at row 0, reaches neither branch and changes nothing.
                    if (maxIndex < this._rowHeights.Count - 1)
                    {
                        DesignerHelper.ResizeColumnsRowsSet(selectedRows, adjustLength, minLength, adjustMinValue, false, func, getSizeFunc, this.IncreaseRowHeightInternal);
                    }
                    
                    return;
                }
            }

            // Rows are resized one by one, and the loop stops at the first index with no
            // MatrixRow; rows handled before that index keep their new height.
            foreach (int idx in selectedRows)
            {
                if (!(((IGridAdapter)this).GetComponentForRow(idx) is MatrixRow))
                {
                    return;
                }

                IncreaseRowHeightInternal(idx, adjustLength, minLength);
            }
        }

        /// <summary>
        /// Adds adjustLength to one column's width, clamps it to the minimum, and mirrors the
        /// result into _columnWidths.
        /// </summary>
        private void IncreaseColumnsWidthInternal(int idx, Length adjustLength, Length minLength)
        {
            // Indices that do not resolve to a MatrixColumn, such as row group header columns, are
            // left alone.
            if (!(((IGridAdapter)this).GetComponentForColumn(idx) is MatrixColumn matrixColumn))
            {
                return;
            }

            var adjustMinValue = minLength > DesignerCultureService.GridUIMinCellSize.Width ? minLength : DesignerCultureService.GridUIMinCellSize.Width;
            bool isLastMatrixColumn = false;

            // This applies only when the cache holds more entries than matrix columns plus row
            // groupings, idx is past the row group columns, and idx is not the final cache entry.
            if (_columnWidths != null && _columnWidths.Count > ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count
                && idx >= ReportItem.RowGroupings.Count && idx < _columnWidths.Count - 1)
            {
                // With a non-negative minimum, the adjustment is halved between this column and
                // the final cache entry. For example, +200 twips gives +100 to the column and +100
                // to the final entry.
                if (minLength >= Length.Zero)
                {
                    adjustLength = Length.FromTwips(adjustLength.ToTwips() / 2, adjustLength.OriginalUnit);
                }
                isLastMatrixColumn = true;
            }

            Length value = matrixColumn.Width + adjustLength;
            // The width never drops below adjustMinValue; a column of 300 twips shrunk by 500 with
            // a floor of 200 ends at 200.
            matrixColumn.SetWidth(value < adjustMinValue ? adjustMinValue : value);

            // The cache is written only for indices inside it, so a stale or short cache does not
            // throw here.
            if (_columnWidths != null && idx >= 0 && idx < _columnWidths.Count)
            {
                _columnWidths[idx] = matrixColumn.Width;
                if (isLastMatrixColumn)
                {
                    // The final cache entry moves by the same adjustment, without the clamp
                    // applied to the column.
                    value = _columnWidths[_columnWidths.Count - 1] + adjustLength;
                    _columnWidths[_columnWidths.Count - 1] = value;
                }
            }
        }

        /// <summary>
        /// Column counterpart of IncreaseRowsHeight, with the same selection checks and branch
        /// rules applied to _columnWidths and MatrixColumn widths.
        /// </summary>
        void IGridAdapter.IncreaseColumnsWidth(ICollection selectedColumns, Length adjustLength, Length minLength)
        {
            if (selectedColumns == null || selectedColumns.Count == 0)
            {
                return;
            }

            //check for distribute from ui and do the processing
            if (IsParentGrid)
            {
                if (_columnWidths != null)
                {
                    // Maps a grid column index to its MatrixColumn, or null for row group header
                    // columns.
                    Func<int, GridRowColumn> func = (index) =>
                    {
                        var component = ((IGridAdapter)this).GetComponentForColumn(index) as MatrixColumn;
                        if (component == null)
                        {
                            return null;
                        }

                        return component;
                    };

                    Func<GridRowColumn, Length> getSizeFunc = (component) =>
                    {
                        var matrixColumn = component as MatrixColumn;
                        if (matrixColumn == null)
                        {
                            return Length.Empty;
                        }

                        return matrixColumn.Width;
                    };

                    // The effective floor is the larger of the caller's minimum and the UI minimum
                    // cell width.
                    var adjustMinValue = minLength > DesignerCultureService.GridUIMinCellSize.Width ? minLength : DesignerCultureService.GridUIMinCellSize.Width;
                    var minIndex = selectedColumns.Cast<int>().Min();
                    var maxIndex = selectedColumns.Cast<int>().Max();

                    if (maxIndex >= this._columnWidths.Count)
                    {
                        return;
                    }

                    // Shrinking a selection that ends on the last column and does not start at
                    // column 0 takes the flagged set resize.
                    if (maxIndex == this._columnWidths.Count - 1 && minIndex > 0 && adjustLength.ToTwips() < 0)
                    {
                        DesignerHelper.ResizeColumnsRowsSet(selectedColumns, adjustLength, minLength, adjustMinValue, true, func, getSizeFunc, this.IncreaseColumnsWidthInternal);
                        return;
                    }

                    // A selection that includes the last column but does not qualify above is left
                    // unchanged.
                    if (maxIndex < this._columnWidths.Count - 1)
                    {
                        DesignerHelper.ResizeColumnsRowsSet(selectedColumns, adjustLength, minLength, adjustMinValue, false, func, getSizeFunc, this.IncreaseColumnsWidthInternal);
                    }
                   
                    return;
                }
            }

            
            // Columns are resized one by one, stopping at the first index with no MatrixColumn;
            // columns already handled keep their new width.
            foreach (int index in selectedColumns)
            {
                if (!(((IGridAdapter)this).GetComponentForColumn(index) is MatrixColumn))
                {
                    return;
                }

                IncreaseColumnsWidthInternal(index, adjustLength, minLength);
            }
            
        }

        /// <summary>
        /// Sizing needs a control glyph whose behavior allows it to move. The index must also fall
        /// within row group columns plus matrix columns, so any extra trailing grid column cannot
        /// be sized.
        /// </summary>
        bool IGridAdapter.CanSizeColumn(int index)
        {
            return ControlGlyph != null && ControlGlyph.Behavior != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph) &&
                index < ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count;
        }

        /// <summary>
        /// Same rule for rows, with the limit set by column groupings plus matrix rows.
        /// </summary>
        bool IGridAdapter.CanSizeRow(int index)
        {
            return ControlGlyph != null && ControlGlyph.Behavior != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph) &&
                index < ReportItem.MatrixRows.Count + ReportItem.ColumnGroupings.Count;
        }

        /// <summary>
        /// Replaces the report item in a grid cell with component: it destroys the old item, places
        /// the new one into the matching model collection, and attaches its designer. It returns
        /// true only when the swap is completed.
        /// </summary>
        bool IGridAdapter.AssignReportItemToCell(ReportItem component, GridCell cell)
        {
            if (component == null || cell == null || cell.Designer == null)
            {
                return false;
            }

            // Subtotal cells accept only a TextBox; any other item type is refused before anything
            // is changed.
            if (cell.CellDesignation == GridCell.Designation.Subtotal && !(component is PageReportModel.TextBox))
            {
                return false;
            }

            StartTransaction();
            try
            {
                // The old designer is detached before its component is destroyed so the control
                // tree no longer holds it.
                Controls.Remove(cell.Designer);

                MatrixCellType cellType = GetCellType(cell);

                // A change of type or of name is passed to DestroyRecursively as isNameChanged.
                bool isNameChanged = cell.Designer.Component.GetType() != component.GetType();
                if (cell.Designer.Component is ReportItem && ((ReportItem)cell.Designer.Component).Name != component.Name)
                {
                    isNameChanged = true;
                }

                DesignerHelper.DestroyRecursively(GetDesignerHost(), cell.Designer.Component as ReportItem, null, isNameChanged);

                ReportItemCollection resultCollection;
                // Each cell type selects a different ReportItems collection. Column groupings are
                // indexed by grid row and row groupings by grid column, because group headers
                // stack along those axes.
                switch (cellType)
                {
                    case MatrixCellType.Corner:
                        resultCollection = ReportItem.Corner.ReportItems;
                        break;

                    case MatrixCellType.DynamicColumnGroup:
                        int row = cell.FirstRow;
                        resultCollection = ReportItem.ColumnGroupings[row].DynamicColumns.ReportItems;
                        break;

                    case MatrixCellType.DynamicRowGroup:
                        {
                            int colid = cell.FirstColumn;
                            resultCollection = ReportItem.RowGroupings[colid].DynamicRows.ReportItems;
                        }
                        break;

                    case MatrixCellType.StaticColumnGroup:
                        {
                            // Static column cells sit to the right of the row group header
                            // columns, so RowGroupings.Count is subtracted to reach the static
                            // column index.
                            int columnIdGroupTotal = cell.FirstColumn - ReportItem.RowGroupings.Count;
                            int rowIdGroupTotal = cell.FirstRow;

                            if (ReportItem.ColumnGroupings[rowIdGroupTotal].StaticColumns == null
                                || ReportItem.ColumnGroupings[rowIdGroupTotal].StaticColumns.Count < columnIdGroupTotal)
                            {
                                // Returning here still ends the transaction through the finally
                                // block.
                                return false;
                            }

                            resultCollection = ReportItem.ColumnGroupings[rowIdGroupTotal].StaticColumns[columnIdGroupTotal].ReportItems;
                        }
                        break;

                    case MatrixCellType.StaticRowGroup:
                        {
                            int columnIdGroupTotal = cell.FirstColumn;
                            // Static row cells sit below the column group header rows, so
                            // ColumnGroupings.Count is subtracted.
                            int rowIdGroupTotal = cell.FirstRow - ReportItem.ColumnGroupings.Count;

                            if (ReportItem.RowGroupings[columnIdGroupTotal].StaticRows == null
                                || ReportItem.RowGroupings[columnIdGroupTotal].StaticRows.Count < rowIdGroupTotal)
                            {
                                return false;
                            }

                            resultCollection = ReportItem.RowGroupings[columnIdGroupTotal].StaticRows[rowIdGroupTotal].ReportItems;
                        }
                        break;

                    case MatrixCellType.Details:
                        {
                            // For example, with 2 column groupings and 1 row grouping, grid cell
                            // (row 3, column 2) maps to MatrixRows[1].MatrixCells[1].
                            int rowid = cell.FirstRow - ReportItem.ColumnGroupings.Count;
                            int colid = cell.FirstColumn - ReportItem.RowGroupings.Count;

                            resultCollection = ReportItem.MatrixRows[rowid].MatrixCells[colid].ReportItems;
                        }
                        break;

                    default:
                        return false;
                }

                // The collection is cleared so the cell holds only the new component, then the
                // component is sited before it is added.
                resultCollection.Clear();
                DesignerHelper.SiteReportComponent(GetDesignerHost(), component);
                resultCollection.Add(component);

                // The host creates the designer for the newly sited component, and that designer
                // replaces the cell's old one in Controls.
                ReportItemDesigner newDesigner = GetDesignerHost().GetDesigner(component) as ReportItemDesigner;
                cell.Designer = newDesigner;
                this.Controls.Add(newDesigner);

                // Property descriptors are refreshed and the cell's row and column are rebuilt so
                // the grid reflects the new item.
                TypeDescriptor.Refresh(component);
                ReinitializeRowAndColumn(cell);
            }
            finally
            {
                EndTransaction();
            }

            return true;
        }

        /// <summary>
        /// Handles a data drop on a cell. The Default direction binds the field into the cell
        /// itself; any other direction inserts a new static row, static column or grouping next to
        /// the cell.
        /// </summary>
        bool IGridAdapter.AssignDataToCell(DataObjectNavigator dataNavigator, GridCell cell, GridCell.DropInsertDirection direction)
        {
            if (cell == null)
            {
                return false;
            }
            
            // Image cells only get their data binding adjusted, and the method reports false.
            if (cell.Designer is ImageDesigner)
            {
                DesignerHelper.AdjustDataBinding(cell.Designer, dataNavigator);
                return false;
            }
            
            // Only text item cells accept data, and only report data navigator entries are used.
            if (!(cell.Designer is TextItemDesigner cellDesigner)
                || dataNavigator == null || dataNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
            {
                return false;
            }

            MatrixCellType cellType = GetCellType(cell);
            // Details and corner cells are treated as data cells when the field expression is
            // built; group header cells are not.
            bool isDataCell = cellType == MatrixCellType.Details || cellType == MatrixCellType.Corner;
            // Besides the item expression, the call supplies the field data, the dataset name and
            // the data element name through out parameters.
            ExpressionInfo itemExpression = DesignerHelper.GetFieldValue(ReportItem, dataNavigator, isDataCell, false, out ExpressionInfo data, out string dataSetName, out string dataElementName);

            if (direction == GridCell.DropInsertDirection.Default)
            {
                StartTransaction();
                try
                {
                    // The matrix takes the dropped field's dataset only when it has none yet, so
                    // an existing DataSetName is kept.
                    if (string.IsNullOrEmpty(ReportItem.DataSetName))
                    {
                        SetShadowProperty(nameof(ReportItem.DataSetName), dataSetName);
                    }

                    if (cellType == MatrixCellType.DynamicColumnGroup)
                    {
                        Grouping grouping = ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns.Grouping;
                        if (grouping != null)
                        {
                            IList<ExpressionInfo> expCollection = grouping.GroupExpressions;
                            // The grouping is renamed and rebound only while it has no group
                            // expression, or just one empty one; an already defined grouping keeps
                            // its expressions.
                            if (expCollection == null
                                || expCollection.Count == 0
                                || (expCollection.Count == 1
                                && DesignerHelper.IsEmptyExpression(expCollection[0])))
                            {
                                grouping.Name = GetDefaultColumnGroupName((string)data);
                                // A null expression collection still gets the new name but no
                                // expression.
                                if (expCollection != null)
                                {
                                    expCollection.Clear();
                                    expCollection.Add(itemExpression);
                                }
                            }
                        }
                    }
                    else if (cellType == MatrixCellType.DynamicRowGroup)
                    {
                        Grouping grouping = ReportItem.RowGroupings[cell.FirstColumn].DynamicRows.Grouping;
                        if (grouping != null)
                        {
                            IList<ExpressionInfo> expCollection = grouping.GroupExpressions;
                            // Row groups follow the same empty-grouping rule, and their default
                            // name also comes from GetDefaultColumnGroupName.
                            if (expCollection == null
                                || expCollection.Count == 0
                                || (expCollection.Count == 1
                                    && DesignerHelper.IsEmptyExpression(expCollection[0])))
                            {
                                grouping.Name = GetDefaultColumnGroupName((string)data);
                                if (expCollection != null)
                                {
                                    expCollection.Clear();
                                    expCollection.Add(itemExpression);
                                }
                            }
                        }
                    }

                    // The dropped expression becomes the cell's Value in every Default-direction
                    // case, including group header cells.
                    cellDesigner.SetShadowProperty(nameof(TextItemDesigner.ReportItem.Value), itemExpression);
                    cellDesigner.SetShadowProperty(nameof(TextItemDesigner.ReportItem.DataElementName), dataElementName);
                }
                finally
                {
                    EndTransaction();
                }
                return true;
            }

            // Non-default drops insert structure instead of binding. Detail cells become
            // zero-based static indices, and the drop inserts before the cell or, for Right or
            // Bottom, after it.
            if (cellType == MatrixCellType.Details)
            {
                int rowIdStatic = cell.FirstRow - ReportItem.ColumnGroupings.Count;
                int columnIdStatic = cell.FirstColumn - ReportItem.RowGroupings.Count;

                // Left and Right insert a static column; any other direction inserts a static row.
                if (direction == GridCell.DropInsertDirection.Left || direction == GridCell.DropInsertDirection.Right)
                {
                    InsertStaticColumn(direction == GridCell.DropInsertDirection.Left ? columnIdStatic : columnIdStatic + 1, data, rowIdStatic, itemExpression, dataSetName);
                }
                else
                {
                    InsertStaticRow(direction == GridCell.DropInsertDirection.Top ? rowIdStatic : rowIdStatic + 1, data, columnIdStatic, itemExpression, dataSetName);
                }
            }
            else if (cellType == MatrixCellType.DynamicColumnGroup || cellType == MatrixCellType.StaticColumnGroup)
            {
                // On column group headers, Top inserts a new column grouping at the cell's grid
                // row and any other direction inserts it one row lower.
                InsertColumnGroup(direction == GridCell.DropInsertDirection.Top ? cell.FirstRow : cell.FirstRow + 1, itemExpression, data, dataSetName, true);
            }
            else if (cellType == MatrixCellType.DynamicRowGroup || cellType == MatrixCellType.StaticRowGroup)
            {
                // On row group headers, Left inserts a new row grouping at the cell's grid column
                // and any other direction inserts it one column to the right.
                InsertRowGroup(direction == GridCell.DropInsertDirection.Left ? cell.FirstColumn : cell.FirstColumn + 1, itemExpression, data, dataSetName, true);
            }
            // Corner cells with a non-default direction insert nothing but still return true.
            return true;
        }

        /// <summary>
        /// Picks where a drop lands. It returns Default, meaning bind in place, for corner cells
        /// and for cells that are not text items or whose Value expression is empty.
        /// </summary>
        GridCell.DropInsertDirection IGridAdapter.GetDropInsertDirection(GridCell cell, Point mousePoint, Point startPoint)
        {
            var type = GetCellType(cell);

            if (type == MatrixCellType.Corner)
            {
                return GridCell.DropInsertDirection.Default;
            }

            if (!((cell.Designer as TextItemDesigner) is TextItemDesigner designer) || DesignerHelper.IsEmptyExpression(designer.ReportItem.Value))
            {
                return GridCell.DropInsertDirection.Default;
            }

            // Column group headers split the cell horizontally: the upper half gives Top and the
            // lower half gives Bottom.
            if (type == MatrixCellType.DynamicColumnGroup || type == MatrixCellType.StaticColumnGroup)
            {
                var rect = new System.Drawing.Rectangle(designer.ControlGlyph.Bounds.Location, new Size(designer.ControlGlyph.Bounds.Width, designer.ControlGlyph.Bounds.Height / 2));
                return rect.Contains(mousePoint) ? GridCell.DropInsertDirection.Top : GridCell.DropInsertDirection.Bottom;
            }

            // Row group headers split the cell vertically: the left half gives Left and the right
            // half gives Right.
            if (type == MatrixCellType.DynamicRowGroup || type == MatrixCellType.StaticRowGroup)
            {
                var rect = new System.Drawing.Rectangle(designer.ControlGlyph.Bounds.Location, new Size(designer.ControlGlyph.Bounds.Width / 2, designer.ControlGlyph.Bounds.Height));
                return rect.Contains(mousePoint) ? GridCell.DropInsertDirection.Left : GridCell.DropInsertDirection.Right;
            }

            // For detail cells with drag movement, the dominant axis of movement decides. For
            // example, start (10,10) and mouse (40,20) move 30 across but only 10 down, so the
            // result is Right.
            if (!startPoint.IsEmpty && startPoint != mousePoint)
            {
                return Math.Abs(mousePoint.X - startPoint.X) > Math.Abs(mousePoint.Y - startPoint.Y) ?
                    (mousePoint.X > startPoint.X ? GridCell.DropInsertDirection.Right : GridCell.DropInsertDirection.Left) :
                    (mousePoint.Y > startPoint.Y ? GridCell.DropInsertDirection.Bottom : GridCell.DropInsertDirection.Top);
            }

            // Without movement, the nearest edge wins. For bounds 0..100 by 0..40 and mouse
            // (90,20), delta is min(90,10)=10 and deltaY is min(20,20)=20, so the horizontal
            // branch applies and gives Right, since 90 is not at most 10.
            int delta = Math.Min(mousePoint.X - designer.ControlGlyph.Bounds.Left, designer.ControlGlyph.Bounds.Right - mousePoint.X);
            int deltaY = Math.Min(mousePoint.Y - designer.ControlGlyph.Bounds.Top, designer.ControlGlyph.Bounds.Bottom - mousePoint.Y);

            // A tie between delta and deltaY goes to the vertical branch, and equal distances
            // inside a branch choose Left or Top.
            return delta < deltaY ?
                ((mousePoint.X - designer.ControlGlyph.Bounds.Left <= designer.ControlGlyph.Bounds.Right - mousePoint.X) ? GridCell.DropInsertDirection.Left : GridCell.DropInsertDirection.Right) :
                ((mousePoint.Y - designer.ControlGlyph.Bounds.Top <= designer.ControlGlyph.Bounds.Bottom - mousePoint.Y) ? GridCell.DropInsertDirection.Top : GridCell.DropInsertDirection.Bottom);
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using TableColumn = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableColumn;
using TableRow = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// Provides designer support for the Table control.
    /// </summary>
    [
        ToolboxItem(false)
    ]
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        #region IGridAdapter Members

        void IGridAdapter.IncreaseColumnsWidth(ICollection columnIndices, Length diff, Length newMinSize)
        {
            if (columnIndices == null || columnIndices.Count == 0)
            {
                return;
            }
            if (IsParentGrid)
            {
                if (_columnWidths != null)
                {
                    Func<int, GridRowColumn> getSuccessor = (n =>
                    {
                        if (((IGridAdapter)this).GetComponentForColumn(n) is TableColumn tableColumn)
                        {
                            return tableColumn;
                        }
                        return null;
                    });
                    Func<GridRowColumn, Length> getSuccessorSize = (p =>
                    {
                        if (p is TableColumn tableColumn)
                        {
                            return tableColumn.Width;
                        }
                        return Length.Empty;
                    });

                    Length minWidth = (newMinSize > DesignerCultureService.GridUIMinCellSize.Width) ? newMinSize : DesignerCultureService.GridUIMinCellSize.Width;
                    int minIndex = columnIndices.Cast<int>().Min();
                    int maxIndex = columnIndices.Cast<int>().Max();
                    if (maxIndex >= _columnWidths.Count)
                    {
                        return;
                    }

                    if (maxIndex == _columnWidths.Count - 1 && minIndex > 0 && diff.ToTwips() < 0)
                    {
                        DesignerUtilities.ResizeColumnsRowsSet(columnIndices, diff, newMinSize, minWidth, true, getSuccessor, getSuccessorSize, IncreaseColumnsWidthInternal);
                    }
                    else if (maxIndex < _columnWidths.Count - 1)
                    {
                        DesignerUtilities.ResizeColumnsRowsSet(columnIndices, diff, newMinSize, minWidth, false, getSuccessor, getSuccessorSize, IncreaseColumnsWidthInternal);
                    }
                    return;
                }
            }
            foreach (int columnIndex in columnIndices)
            {
                if (!(((IGridAdapter)this).GetComponentForColumn(columnIndex) is TableColumn tableColumn))
                {
                    return;
                }

                Length minColWidth = tableColumn.GetMinWidth();
                IncreaseColumnsWidthInternal(columnIndex, diff, (minColWidth > newMinSize) ? minColWidth : newMinSize);
            }
        }

        /// <summary>
        /// Determines whether column resizing is applicable to the specified column
        /// </summary>
        bool IGridAdapter.CanSizeColumn(int columnIndex)
        {
            return ControlGlyph != null && ControlGlyph.Behavior != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);
        }

        /// <summary>
        /// Determines whether row resizing is applicable to the specified row
        /// </summary>
        bool IGridAdapter.CanSizeRow(int rowIndex)
        {
            return ControlGlyph != null && ControlGlyph.Behavior != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);
        }

        bool IGridAdapter.AssignDataToCell(DataObjectNavigator expression, GridCell cell,
            GridCell.DropInsertDirection dir)
        {
            if (cell == null)
            {
                return false;
            }

            TextItemDesigner textDesigner = cell.Designer as TextItemDesigner;
            ImageDesigner imageDesigner = cell.Designer as ImageDesigner;

            if (!(cell.Designer is IFieldSelectorDesigner) || expression == null || expression.ObjectCategory != DataObjectNavigator.Category.ReportData)
            {
                return false;
            }

            if (imageDesigner != null && expression.Nodes.Count > 0 && expression.Nodes[0].ObjectType == typeof(EmbeddedImage))
            {
                using (new ComponentUpdate(Component))
                {
                    var embImg = expression.Nodes[0].GetObject() as EmbeddedImage;
                    imageDesigner.Source = ImageSource.Embedded;
                    imageDesigner.MIMEType = (ExpressionInfo)embImg.MIMEType;
                    imageDesigner.Value = (ExpressionInfo)embImg.Name;
                    imageDesigner.Sizing = ImageSizing.Fit;
                }
                return true;
            }

            var groupLevel = tableRows[cell.FirstRow].GroupNumber;
            bool assignData = groupLevel != 0 || tableRows[cell.FirstRow].TableSection != TableSection.Details;
            if (assignData)
            {
                DataField field = expression.Nodes[0].GetObject() as DataField;
                if (field != null)
                {
                    int groupExpressionsCount = groupLevel - 1;
                    if (groupExpressionsCount >= 0 && groupExpressionsCount < ReportItem.TableGroups.Count)
                    {
                        string fieldExpression = DesignerUtilities.GenerateFieldValueExpression(field.Name);
                        if (ReportItem.TableGroups[groupExpressionsCount].Grouping != null
                            && ReportItem.TableGroups[groupExpressionsCount].Grouping.GroupExpressions != null
                            && ReportItem.TableGroups[groupExpressionsCount].Grouping.GroupExpressions.Count == 1
                            && string.Compare(ReportItem.TableGroups[groupExpressionsCount].Grouping.GroupExpressions[0].Expression, fieldExpression, true) == 0)
                        {
                            assignData = false;
                        }
                    }
                }
            }

            ReportItemDesigner designer = cell.Designer;
            var assignExpression = (
                (groupLevel != 0 ||
                 (tableRows[cell.FirstRow].TableSection != TableSection.Header)) && DesignerUtilities.IsEmptyExpression(designer.GetShadowProperty("Value") as ExpressionInfo));
            string dataSetName;
            string dataElementName;
            ExpressionInfo expressionInfo = DesignerUtilities.GetFieldValue(ReportItem, expression, assignData, false, out var expressionInfoForHeader, out dataSetName, out dataElementName);
            StartTransaction();
            try
            {
                if (string.IsNullOrEmpty(ReportItem.DataSetName))
                {
                    SetShadowProperty("DataSetName", dataSetName);
                }
                designer.SetShadowProperty("Value", expressionInfo);
                designer.SetShadowProperty("DataElementName", dataElementName);

                bool fieldIsNumericOrDate = false;
                DataField field = expression.Nodes[0].GetObject() as DataField;
                if (field != null && textDesigner != null && DesignerUtilities.IsNumericOrDateField(field) && textDesigner.StyleDesigner.TextAlignProperty != null)
                {
                    fieldIsNumericOrDate = true;
                    textDesigner.StyleDesigner.TextAlignProperty.SetValue(textDesigner.StyleDesigner, ExpressionInfo.FromString("Right"));
                }

                if (designer is ImageDesigner)
                {
                    ImageSource imageSource = (field == null || field.DataType.IsArray) ? ImageSource.Database : ImageSource.Embedded;
                    designer.SetShadowProperty("Source", imageSource);
                    designer.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
                }

                if (assignExpression)
                {
                    int index = GetHeaderCellIndex(cell);
                    if (index >= 0 && index < cells.Count && cells[index] != null)
                    {
                        if (cells[index].Designer is TextItemDesigner tmpTextDesigner)
                        {
                            if (DesignerUtilities.IsEmptyExpression(tmpTextDesigner.ReportItem.Value))
                            {
                                tmpTextDesigner.SetShadowProperty("Value", expressionInfoForHeader);
                                if (fieldIsNumericOrDate && tmpTextDesigner.StyleDesigner.TextAlignProperty != null)
                                {
                                    tmpTextDesigner.StyleDesigner.TextAlignProperty.SetValue(tmpTextDesigner.StyleDesigner, ExpressionInfo.FromString("Right"));
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                EndTransaction();
            }

            return true;
        }

        /// <summary>
        /// Return the insert position of dropped data
        /// </summary>
        GridCell.DropInsertDirection IGridAdapter.GetDropInsertDirection(GridCell cell, Point mousePosition, Point clientPoint)
        {
            return GridCell.DropInsertDirection.Default;
        }

        /// <summary>
        /// Updates the table grid adapter after any grid modifications.
        /// </summary>
        void IGridAdapter.Update()
        {
            bool reinitCells = (cells == null && ControlGlyph == null);
            if (IsParentGrid)
            {
                GetParentCellSize(out Length width, out Length height);
                ReportItem.Width = width;
                ReportItem.Height = height;
            }
            UpdateGridAdapter(!UndoService.UndoInProgress);
            if (reinitCells)
            {
                if (gridUI != null)
                {
                    gridUI.Reset(false);
                }
            }
        }

        /// <summary>
        /// Returns the column for given column index. Called by base GridUI.
        /// </summary>
        /// <param name="columnIndex">Index of the column.</param>
        object IGridAdapter.GetComponentForColumn(int columnIndex)
        {
            if (columnIndex < 0 || ReportItem == null || ReportItem.TableColumns.Count <= columnIndex)
            {
                return null;
            }

            if (tableColumns[columnIndex] == null)
            {
                tableColumns[columnIndex] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
                tableColumns[columnIndex].Initialize(ReportItem, ReportItem.TableColumns[columnIndex]);
            }

            return tableColumns[columnIndex];
        }

        /// <summary>
        /// Returns the row for given row index. Called by base GridUI.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        object IGridAdapter.GetComponentForRow(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= tableRows.Length || ReportItem == null)
            {
                return null;
            }

            return tableRows[rowIndex];
        }

        /// <summary>
        /// Gets the row heights.
        /// </summary>
        /// <value>The row heights.</value>
        IList<Length> IGridAdapter.RowHeights
        {
            get
            {
                if (_rowHeights == null)
                {
                    InitializeGridAdapter();
                }
                return _rowHeights;
            }
        }

        /// <summary>
        /// Gets the column widths.
        /// </summary>
        /// <value>The column widths.</value>
        IList<Length> IGridAdapter.ColumnWidths
        {
            get
            {
                if (_columnWidths == null)
                {
                    InitializeGridAdapter();
                }
                return _columnWidths;
            }
        }

        /// <summary>
        /// Returns an image that is used as the row header.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <returns>The image to be used as row header.</returns>
        GridImage IGridAdapter.GetRowHeaderImage(int rowIndex)
        {
            if (tableRows == null || rowIndex >= tableRows.Length)
            {
                return GridImage.Empty;
            }

            if (rowIndex < 0)
            {
                return GridImage.Empty;
            }

            if (tableRows[rowIndex].GroupNumber == 0)
            {
                switch (tableRows[rowIndex].TableSection)
                {
                    case TableSection.Details:
                        return new GridImage(ImageTools.MakeTransparentCopy(CommonResources.tableDetails));
                    case TableSection.Header:
                        return new GridImage(ImageTools.MakeTransparentCopy(CommonResources.tableHeader));
                    case TableSection.Footer:
                        return new GridImage(ImageTools.MakeTransparentCopy(CommonResources.tableFooter));
                }
            }

            switch (tableRows[rowIndex].TableSection)
            {
                case TableSection.Header:
                    return new GridImage(ImageTools.MakeTransparentCopy(CommonResources.groupHeader),
                        (tableRows[rowIndex].GroupNumber < 9
                            ? GridImage.CombineTextPosition.RightBottom
                            : GridImage.CombineTextPosition.Right),
                        Convert.ToString(tableRows[rowIndex].GroupNumber, CultureInfo.InvariantCulture));

                default /* Footer */:
                    return new GridImage(ImageTools.MakeTransparentCopy(CommonResources.groupFooter),
                        (tableRows[rowIndex].GroupNumber < 9
                            ? GridImage.CombineTextPosition.RightTop
                            : GridImage.CombineTextPosition.Right),
                        Convert.ToString(tableRows[rowIndex].GroupNumber, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets the table cells.
        /// </summary>
        /// <value>The table cells.</value>
        BehaviorListBase IGridAdapter.Cells
        {
            get
            {
                if (cells == null)
                {
                    InitializeGridAdapter();
                }
                return cells;
            }
        }

        /// <summary>
        /// Moves the selected item using provided keyboard event arguments.
        /// </summary>
        /// <param name="e">Keyboard event arguments.</param>
        /// <returns>
        /// 	<c>true</c> if the selection was changed; otherwise, <c>false</c>.
        /// </returns>
        bool IGridAdapter.MoveSelection(KeyEventArgs e)
        {
            if (SelectionService == null)
            {
                return false;
            }

            GridSelection selection = ((IGridAdapter)this).GetSelection();
            if (selection.Cells != null && selection.Cells.Length != 0)
            {
                return gridUI.MoveCellSelection(selection.Cells[0], e);
            }

            if (selection.Rows != null && selection.Rows.Length != 0)
            {
                TableRow nextRow;
                if (e.KeyCode == Keys.Up)
                {
                    nextRow = selection.Rows[0] > 0 ? tableRows[selection.Rows[0] - 1] : tableRows[selection.Rows[0]];
                    SelectionService.SetSelectedComponents(new IComponent[] { nextRow }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    nextRow = selection.Rows[0] < tableRows.Length - 1 ? tableRows[selection.Rows[0] + 1] : tableRows[selection.Rows[0]];
                    SelectionService.SetSelectedComponents(new IComponent[] { nextRow }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Right)
                {
                    var firstCell = GetFirstRowCell(selection.Rows[0]);
                    if (firstCell != null && firstCell.Designer != null)
                    {
                        SelectionService.SetSelectedComponents(new IComponent[] { firstCell.Designer.Component }, SelectionTypes.Replace);
                    }
                }
                return true;
            }

            if (selection.Columns != null && selection.Columns.Length != 0)
            {
                TableColumn nextColumn;
                if (e.KeyCode == Keys.Left)
                {
                    nextColumn = selection.Columns[0] > 0 ? tableColumns[selection.Columns[0] - 1] : tableColumns[selection.Columns[0]];
                    SelectionService.SetSelectedComponents(new IComponent[] { nextColumn }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Right)
                {
                    nextColumn = selection.Columns[0] < tableColumns.Length - 1 ? tableColumns[selection.Columns[0] + 1] : tableColumns[selection.Columns[0]];
                    SelectionService.SetSelectedComponents(new IComponent[] { nextColumn }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    var firstCell = GetFirstColumnCell(selection.Columns[0]);
                    if (firstCell != null && firstCell.Designer != null)
                    {
                        SelectionService.SetSelectedComponents(new IComponent[] { firstCell.Designer.Component }, SelectionTypes.Replace);
                    }
                }
                return true;
            }

            return false;
        }

        #endregion

        private void InitRowsAndCells(IList<PageReportModel.TableRow> rows, TableSection tableSection, Grouping grouping, int groupNumber)
        {
            if (rows == null)
            {
                return;
            }
            if (_rowHeights == null || cells == null)
            {
                return;
            }

            bool nonEmpty = rows.Any(n => n.TableCells.Any());
            var matrix = GetMatrix(rows, ReportItem.TableColumns.Count);
            foreach (var item in rows.AsIndexed())
            {
                if (!nonEmpty)
                {
                    for (int colIndex = 0; colIndex < ReportItem.TableColumns.Count; colIndex++)
                    {
                        var cell = CreateDefaultCell(null);
                        item.Item.TableCells.Add(cell);
                        cells.Add(cell, _rowHeights.Count, colIndex);
                    }
                }

                for (int i = 0; i < ReportItem.TableColumns.Count; i++)
                {
                    var cell = matrix[item.Index, i];
                    if (cell != null)
                    {
                        cells.Add(cell, _rowHeights.Count, i);
                    }
                }

                int rowIndex = _rowHeights.Count;

                tableRows[rowIndex] = GetDesignerHost().CreateComponent(typeof(TableRow)) as TableRow;
                tableRows[rowIndex].Initialize(this, item.Item, tableSection, grouping, groupNumber, rowIndex);
                _rowHeights.Add(item.Item.Height);
            }
        }

        private static PageReportModel.TableCell[,] GetMatrix(IList<PageReportModel.TableRow> rows, int columns)
        {
            var matrix = new PageReportModel.TableCell[rows.Count, columns];
            var spansDown = new int[columns];
            var spansRights = new int[columns];
            for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
            {
                var row = rows[rowIndex];
                int cellsCount = row.TableCells.Count;
                int j = 0;
                if (cellsCount > columns)
                {
                    cellsCount = columns;
                }
                for (int cellIndex = 0; cellIndex < cellsCount; cellIndex++)
                {
                    var cell = row.TableCells[cellIndex];
                    while (spansDown[j] > 1)
                    {
                        spansDown[j]--;
                        j += spansRights[j];
                    }
                    if (cell.RowSpan > 1)
                    {
                        spansRights[j] = cell.ColSpan;
                        spansDown[j] = cell.RowSpan;
                    }
                    matrix[rowIndex, j] = cell;
                    j += cell.ColSpan;
                }
                if (j != columns)
                {
                    for (int i = j; i < spansDown.Length; i++)
                    {
                        spansDown[i]--;
                    }
                }
            }
            return matrix;
        }

        internal override SizeF GetReportOffsetForChild(ReportComponent child)
        {
            SizeF offset = base.GetReportOffsetForChild(child);
            var childItem = child as ReportItem;
            if (childItem == null)
            {
                return offset;
            }

            if (cells == null || tableColumns == null || tableRows == null)
            {
                return offset;
            }

            GridCell cell = cells.GetCell(childItem);
            if (cell == null)
            {
                return offset;
            }

            if (tableColumns.Length <= cell.FirstColumn || tableRows.Length <= cell.FirstRow)
            {
                return offset;
            }

            return new SizeF(
                offset.Width + tableColumns.Take(cell.FirstColumn).Aggregate(0f, (f, b) => f + b.Width.ToTwips()),
                offset.Height + tableRows.Take(cell.FirstRow).Aggregate(0f, (h, b) => h + b.Height.ToTwips()));
        }

        protected override bool IsApplicable(string propertyName)
        {
            if (IsParentGrid)
            {
                switch (propertyName)
                {
                    case nameof(ComponentSize):
                    case nameof(ComponentLocation):
                    case "FixedSize":
                        return false;
                }
            }
            return base.IsApplicable(propertyName);
        }
    }
}

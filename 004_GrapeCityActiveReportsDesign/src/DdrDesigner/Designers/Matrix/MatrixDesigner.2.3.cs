/*
 * Builds and inserts the parts of a matrix layout at design time: static rows and columns, row and
 * column groupings with their header text boxes, and the body cells that keep the matrix
 * rectangular. The insert methods change the report model and fill an empty DataSetName from the
 * caller. They rebuild the grid with InitializeGridData, reset the grid UI, select the new text
 * boxes and enlarge the control by the size they added. Most of them run inside a designer
 * transaction, and EndTransaction learns whether MaximalSize still covers the component's width
 * and height. MatrixCells holds the grid cells and finds a cell by its top-left row and column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Helpers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Forms.Wizard.MatrixWizards;
using GrapeCity.ActiveReports.Design.DdrDesigner.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.SmartTag.MatrixSmartTag;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Commands;
using GrapeCity.Enterprise.Data.Expressions.Walker;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
  /// <summary>
  /// Defines a designer for the matrix.
  /// </summary>
  [ToolboxItem(false)]
  public sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
  {
    /// <summary>
    /// Uses the default designation; callers that need another designation call the six-argument
    /// overload directly.
    /// </summary>
    private GridCell CreateGridCell(IRdlContainer container, int row, int column, int row_span, int column_span)
    {
      return CreateGridCell(container, row, column, row_span, column_span, GridCell.Designation.Default);
    }

    /// <summary>
    /// The cell's FirstColumn is used as the row grouping index, so a header cell in column 1 maps
    /// to RowGroupings[1].
    /// </summary>
    private DynamicColumnsRows GetDynamicRowsForCell(GridCell gridCell)
    {
      return ReportItem.RowGroupings[gridCell.FirstColumn].DynamicRows;
    }

    /// <summary>
    /// The cell's FirstRow is used as the column grouping index, so a header cell in row 0 maps to
    /// ColumnGroupings[0].
    /// </summary>
    private DynamicColumnsRows GetDynamicColumnsForCell(GridCell gridCell)
    {
      return ReportItem.ColumnGroupings[gridCell.FirstRow].DynamicColumns;
    }

    /// <summary>
    /// For a matrix named "Matrix1" with two column groupings and a null name this gives
    /// "Matrix1_ColumnGroup3"; "Sales Region" gives "Matrix1_SalesRegion". Only spaces are removed.
    /// </summary>
    private string GetDefaultColumnGroupName(string name)
    {
      if (string.IsNullOrEmpty(name))
        name = string.Format("ColumnGroup{0}", ReportItem.ColumnGroupings.Count + 1);
      return string.Concat(this.ReportItem.Name, "_", name.Replace(" ", string.Empty));
    }

    /// <summary>
    /// Same scheme as the column version: an empty name becomes RowGroup plus the next grouping
    /// count, prefixed by the matrix name.
    /// </summary>
    private string GetDefaultRowGroupName(string name)
    {
      if (string.IsNullOrEmpty(name))
        name = string.Format("RowGroup{0}", ReportItem.RowGroupings.Count + 1);
      return string.Concat(this.ReportItem.Name, "_", name.Replace(" ", string.Empty));
    }

    /// <summary>
    /// The nested initializers set members of the DynamicColumns and Grouping objects that the
    /// ColumnGrouping already holds, so those must exist after construction. The same
    /// ExpressionInfo serves as group expression and header text box value, so the header shows the
    /// grouped value.
    /// </summary>
    private ColumnGrouping CreateColumnGrouping(ExpressionInfo value, string groupName)
    {
      ColumnGrouping columnGrouping = new ColumnGrouping
      {
        DynamicColumns =
                {
                    Grouping =
                    {
                        Name = GetDefaultColumnGroupName ( groupName),
                        GroupExpressions = { value }
                        }
                }
      };
      TextBox cellItem = CreateDefaultCellItem();
      cellItem.Value = value;
      columnGrouping.DynamicColumns.ReportItems.Add(cellItem);
      columnGrouping.Height = DesignerCultureService.MatrixCellDefaultHeight;
      return columnGrouping;
    }

    /// <summary>
    /// Mirror of CreateColumnGrouping: the header text box shares the group expression, and the new
    /// band gets the default cell width.
    /// </summary>
    private RowGrouping CreateRowGrouping(ExpressionInfo value, string groupName)
    {
      RowGrouping rowGrouping = new RowGrouping
      {
        DynamicRows =
                {
                    Grouping =
                    {
                        GroupExpressions = { value },
                        Name = GetDefaultRowGroupName( groupName)
                    }
                }
      };
      TextBox cellItem = CreateDefaultCellItem();
      cellItem.Value = value;
      rowGrouping.DynamicRows.ReportItems.Add(cellItem);
      rowGrouping.Width = DesignerCultureService.MatrixCellDefaultWidth;
      return rowGrouping;
    }

    /// <summary>
    /// Adds one cell per existing MatrixColumn so the row matches the current column count; with
    /// three columns the row gets three default text boxes.
    /// </summary>
    private PageReportModel.MatrixRow CreateMatrixRow()
    {
      PageReportModel.MatrixRow matrixRow = new PageReportModel.MatrixRow();
      matrixRow.Height = DesignerCultureService.MatrixCellDefaultHeight;
      for (int columnId = 0; columnId < ReportItem.MatrixColumns.Count; columnId++)
      {
        var matrixCell = new PageReportModel.MatrixCell();
        matrixCell.ReportItems.Add(CreateDefaultCellItem());
        matrixRow.MatrixCells.Add(matrixCell);
      }
      return matrixRow;
    }

    /// <summary>
    /// Overload for a blank header, giving the text box an empty expression.
    /// </summary>
    private StaticRowColumn CreateStaticRowColumn()
    {
      return CreateStaticRowColumn(ExpressionInfo.FromString(string.Empty));
    }

    private StaticRowColumn CreateStaticRowColumn(ExpressionInfo value)
    {
      StaticRowColumn staticRowColumn = new StaticRowColumn();
      TextBox cellItem = CreateDefaultCellItem();
      cellItem.Value = value;
      staticRowColumn.ReportItems.Add(cellItem);
      return staticRowColumn;
    }

    /// <summary>
    /// Returns the first row grouping that has static rows, or null; static insertion only ever
    /// extends this one group.
    /// </summary>
    private RowGrouping FindStaticRowGroup()
    {
      foreach (RowGrouping rowGrouping in ReportItem.RowGroupings)
      {
        if (rowGrouping.StaticRows != null && rowGrouping.StaticRows.Count > 0)
          return rowGrouping;
      }
      return null;
    }

    private ColumnGrouping FindStaticColumnGroup()
    {
      foreach (ColumnGrouping columnGrouping in ReportItem.ColumnGroupings)
      {
        if (columnGrouping.StaticColumns != null && columnGrouping.StaticColumns.Count > 0)
          return columnGrouping;
      }
      return null;
    }

    /// <summary>
    /// A negative newColumn appends. value becomes the static header text, and rowValue goes into
    /// the new body cell of row newRow. ln records the extra height, which is nonzero only when a
    /// new ColumnGrouping level is added.
    /// </summary>
    private void InsertStaticColumn(int newColumn, ExpressionInfo value, int newRow, ExpressionInfo rowValue, string dataSetName)
    {
      StartTransaction();
      try
      {
        if (string.IsNullOrEmpty(ReportItem.DataSetName))
          ReportItem.DataSetName = dataSetName;
        ColumnGrouping columnGrouping = FindStaticColumnGroup();
        Length ln = DesignerCultureService.ZeroLength;
        if (columnGrouping == null)
        {
          // A lone column grouping with no subtotal and no real group expression (a null list, or
          // a single empty expression) is treated as a placeholder. It is turned into the static
          // group instead of adding another level. Its header text box is destroyed through the
          // designer host before the list is cleared.
          if ((ReportItem.ColumnGroupings.Count == 1 &&
                ReportItem.ColumnGroupings[0].DynamicColumns.Subtotal == null) &&
              ((ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions == null ||
                (ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions.Count == 1 &&
                DesignerUtilities.IsEmptyExpression(ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions[0])))))
          {
            columnGrouping = ReportItem.ColumnGroupings[0];
            if (columnGrouping.DynamicColumns.ReportItems.Count > 0)
              DesignerUtilities.DestroyRecursively(GetDesignerHost(), columnGrouping.DynamicColumns.ReportItems[0], (FixedPageDesigner)null, true);
            columnGrouping.DynamicColumns.ReportItems.Clear();
          }
          else
          {
            columnGrouping = new ColumnGrouping();
            columnGrouping.Height = DesignerCultureService.MatrixCellDefaultHeight;
            ln = columnGrouping.Height;
            ReportItem.ColumnGroupings.Add(columnGrouping);
          }
          // A group that starts holding static columns first gets a blank static column, so the
          // first insert leaves it with two: the blank one and the one for value.
          columnGrouping.StaticColumns.Add(CreateStaticRowColumn());
        }
        StaticRowColumn staticRowColumn = CreateStaticRowColumn(value);
        if (newColumn < 0)
        {
          // Add returns the new index, which then positions the body cells. With one blank static
          // column present, newColumn becomes 1.
          newColumn = columnGrouping.StaticColumns.Add(staticRowColumn);
        }
        else
        {
          columnGrouping.StaticColumns.Insert(newColumn, staticRowColumn);
        }
        List<TextBox> textBoxes = new List<TextBox>();
        // Every MatrixRow gets a new cell at newColumn so body rows stay aligned with the static
        // columns. Only the row whose index equals newRow gets rowValue, so a negative newRow
        // fills none.
        for (int rowIndex = 0; rowIndex < ReportItem.MatrixRows.Count; rowIndex++)
        {
          PageReportModel.MatrixCell matrixCell = new PageReportModel.MatrixCell();
          TextBox cellItem = CreateDefaultCellItem();
          if (newRow == rowIndex)
            cellItem.Value = rowValue;
          matrixCell.ReportItems.Add(cellItem);
          ReportItem.MatrixRows[rowIndex].MatrixCells.Insert(newColumn, matrixCell);
          textBoxes.Add(cellItem);
        }
        PageReportModel.MatrixColumn matrixColumn = new PageReportModel.MatrixColumn();
        matrixColumn.Width = DesignerCultureService.MatrixCellDefaultWidth;
        Length ln2 = matrixColumn.Width;
        ReportItem.MatrixColumns.Add(matrixColumn);
        // When a subtotal column exists, the widening is doubled: ln2 becomes two default column
        // widths.
        if (GetHasSubtotalColumn())
        {
          ln2 += matrixColumn.Width;
        }
        // The grid data is rebuilt before the reset and the selection so both work on the new
        // model.
        InitializeGridData();
        gridUI.Reset(true);
        SelectionService.SetSelectedComponents(textBoxes.ToArray(), SelectionTypes.Replace);
        gridUI.AdjustSize(ln2, ln);
      }
      finally
      {
        // Runs even when an insert step throws, so the transaction is always closed.
        DesignSize maximalSize = MaximalSize;
        EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
      }
    }

    /// <summary>
    /// Mirror of InsertStaticColumn for rows. The body row comes from CreateMatrixRow, with one
    /// cell per column, and columnValue goes only into the cell at newColumn.
    /// </summary>
    private void InsertStaticRow(int newRow, ExpressionInfo value, int newColumn, ExpressionInfo columnValue, string dataSetName)
    {
      StartTransaction();
      try
      {
        if (string.IsNullOrEmpty(ReportItem.DataSetName))
          ReportItem.DataSetName = dataSetName;
        RowGrouping rowGrouping = FindStaticRowGroup();
        Length ln = DesignerCultureService.ZeroLength;
        if (rowGrouping == null)
        {
          if (
            (ReportItem.RowGroupings.Count == 1 && ReportItem.RowGroupings[0].DynamicRows.Subtotal == null) &&
            ((ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions == null ||
            (ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions.Count == 1 &&
            DesignerUtilities.IsEmptyExpression(ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions[0])))))
          {
            rowGrouping = ReportItem.RowGroupings[0];
            if (rowGrouping.DynamicRows.ReportItems.Count > 0)
              DesignerUtilities.DestroyRecursively(GetDesignerHost(), rowGrouping.DynamicRows.ReportItems[0], (FixedPageDesigner)null, true);
            rowGrouping.DynamicRows.ReportItems.Clear();
          }
          else
          {
            rowGrouping = new RowGrouping();
            rowGrouping.Width = DesignerCultureService.MatrixCellDefaultWidth;
            ln = rowGrouping.Width;
            ReportItem.RowGroupings.Add(rowGrouping);
          }
          rowGrouping.StaticRows.Add(CreateStaticRowColumn());
        }
        StaticRowColumn staticRowColumn = CreateStaticRowColumn(value);
        if (newRow < 0)
        {
          newRow = rowGrouping.StaticRows.Add(staticRowColumn);
        }
        else
        {
          rowGrouping.StaticRows.Insert(newRow, staticRowColumn);
        }
        PageReportModel.MatrixRow matrixRow = CreateMatrixRow();
        TextBox cellItem;
        // columnValue is applied only when newColumn is in range and that cell holds exactly one
        // TextBox; otherwise it is dropped. The assignment inside the condition captures the text
        // box for the body.
        if (newColumn >= 0 && newColumn < matrixRow.MatrixCells.Count &&
            matrixRow.MatrixCells[newColumn].ReportItems.Count == 1 &&
            (cellItem = matrixRow.MatrixCells[newColumn].ReportItems[0] as TextBox) != null)
        {
          cellItem.Value = columnValue;
        }
        Length height = matrixRow.Height;
        // newRow is either the caller's index or the index Add returned for an append, so the body
        // row sits at the same position as its static header.
        ReportItem.MatrixRows.Insert(newRow, matrixRow);
        if (GetHasSubtotalRow())
        {
          height += matrixRow.Height;
        }
        InitializeGridData();
        gridUI.Reset(true);
        // Selects only the first cell of the new row, whereas the static column insert selects
        // every new cell.
        SelectionService.SetSelectedComponents(new object[] { matrixRow.MatrixCells[0].ReportItems[0] }, SelectionTypes.Replace);
        gridUI.AdjustSize(ln, height);
      }
      finally
      {
        DesignSize maximalSize = MaximalSize;
        EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
      }
    }

    /// <summary>
    /// Inserts an empty column group, named by default, inside its own transaction.
    /// </summary>
    private void InsertColumnGroup(int value)
    {
      InsertColumnGroup(value, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, true);
    }

    private void InsertColumnGroup(int value, bool needTransaction)
    {
      InsertColumnGroup(value, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, needTransaction);
    }

    /// <summary>
    /// Null outside a StartComponentUpdate/EndComponentUpdate pair.
    /// </summary>
    ComponentUpdate IComponentUpdateProvider.ComponentUpdate => _componentUpdate;

    /// <summary>
    /// Must be paired with EndComponentUpdate, which disposes the scope and clears the field; End
    /// without a prior Start has nothing to dispose.
    /// </summary>
    private void StartComponentUpdate()
    {
      _componentUpdate = new ComponentUpdate(Component);
    }

    private void EndComponentUpdate()
    {
      _componentUpdate.Dispose();
      _componentUpdate = null;
    }

    /// <summary>
    /// With needTransaction false the caller's transaction covers the change, so several inserts
    /// can be batched; the finally ends only a transaction this call started. A non-empty
    /// rowExpInfo supplies the group name from its expression text, e.g. "Year" gives
    /// "Matrix1_Year"; otherwise the default ColumnGroupN name is used.
    /// </summary>
    private void InsertColumnGroup(int newIndex, ExpressionInfo expInfo, ExpressionInfo rowExpInfo, string dataSetName, bool needTransaction)
    {
      if (needTransaction) StartTransaction();
      try
      {
        if (string.IsNullOrEmpty(ReportItem.DataSetName))
          ReportItem.DataSetName = dataSetName;
        var columnGrouping = CreateColumnGrouping(expInfo, DesignerUtilities.IsEmptyExpression(rowExpInfo) ? string.Empty : rowExpInfo.Expression);
        // After insertion the new header text box is selected, and the grid grows by the group's
        // default height.
        ReportItem.ColumnGroupings.Insert(newIndex, columnGrouping);
        InitializeGridData();
        gridUI.Reset(true);
        SelectionService.SetSelectedComponents(new object[] { columnGrouping.DynamicColumns.ReportItems[0] }, SelectionTypes.Replace);
        gridUI.AdjustHeight(columnGrouping.Height);
      }
      finally
      {
        if (needTransaction)
        {
          DesignSize maximalSize = MaximalSize;
          EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
        }
      }
    }

    /// <summary>
    /// Inserts an empty row group, named by default, inside its own transaction.
    /// </summary>
    private void InsertRowGroup(int value)
    {
      InsertRowGroup(value, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, true);
    }

    private void InsertRowGroup(int value, bool needTransaction)
    {
      InsertRowGroup(value, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, needTransaction);
    }

    /// <summary>
    /// Mirror of the column group insert; the grid grows by the new group's default width.
    /// </summary>
    private void InsertRowGroup(int newIndex, ExpressionInfo expInfo, ExpressionInfo rowExpInfo, string dataSetName, bool needTransaction)
    {
      if (needTransaction) StartTransaction();
      try
      {
        if (string.IsNullOrEmpty(ReportItem.DataSetName))
          ReportItem.DataSetName = dataSetName;
        var rowGrouping = CreateRowGrouping(expInfo, DesignerUtilities.IsEmptyExpression(rowExpInfo) ? string.Empty : rowExpInfo.Expression);
        ReportItem.RowGroupings.Insert(newIndex, rowGrouping);
        InitializeGridData();
        gridUI.Reset(true);
        SelectionService.SetSelectedComponents(new object[] { rowGrouping.DynamicRows.ReportItems[0] }, SelectionTypes.Replace);
        gridUI.AdjustWidth(rowGrouping.Width);
      }
      finally
      {
        if (needTransaction)
        {
          DesignSize maximalSize = MaximalSize;
          EndTransaction(maximalSize.Width >= ComponentWidth && maximalSize.Height >= ComponentHeight);
        }
      }
    }
   
    /// <summary>
    /// Compares names exactly, so the match is case-sensitive.
    /// </summary>
    private bool MatchesLayerName(Layer layer)
    {
      return layer.Name == LayerName;
    }

    /// <summary>
    /// Returns null when the grid component for that row is not this MatrixRow type, which differs
    /// from the PageReportModel.MatrixRow named in full in the insert methods.
    /// </summary>
    private GridRowColumn GetMatrixRowAt(int rowIndex)
    {
      MatrixRow matrixRow = ((IGridAdapter)this).GetComponentForRow(rowIndex) as MatrixRow;
      if (matrixRow == null)
        return null;
      return matrixRow;
    }

    /// <summary>
    /// Returns null when the grid component for that column is not a MatrixColumn.
    /// </summary>
    private GridRowColumn GetMatrixColumnAt(int columnIndex)
    {
      MatrixColumn matrixColumn = ((IGridAdapter)this).GetComponentForColumn(columnIndex) as MatrixColumn;
      if (matrixColumn == null)
        return null;
      return matrixColumn;
    }

    /// <summary>
    /// Yields one entry per _matrixRows item; GetCell returns null where no cell starts at that
    /// position, so the sequence can contain nulls.
    /// </summary>
    private IEnumerable<GridCell> GetCellsInColumn(int columnIndex)
    {
      return _matrixRows.Select((matrixRow, rowIndex) => cells.GetCell(rowIndex, columnIndex));
    }

    /// <summary>
    /// Yields one entry per _matrixColumns item; positions inside a spanned cell come back as null.
    /// </summary>
    private IEnumerable<GridCell> GetCellsInRow(int rowIndex)
    {
      return _matrixColumns.Select((matrixColumn, columnIndex) => cells.GetCell(rowIndex, columnIndex));
    }

    private sealed partial class MatrixCells : BehaviorListBase
    {
      /// <summary>
      /// The designer supplies CreateGridCell for Add.
      /// </summary>
      public MatrixCells(MatrixDesigner designer)
      {
        this.designer = designer;
      }

      /// <summary>
      /// Wraps the span into a GridCell with the default designation before storing it.
      /// </summary>
      public void Add(IRdlContainer container, int row, int column, int rowSpan, int columnSpan)
      {
        base.Add(designer.CreateGridCell(container, row, column, rowSpan, columnSpan));
      }

      /// <summary>
      /// Scans linearly and matches only a cell whose top-left corner is (row, column); a position
      /// covered by a span returns null, and null entries in the list are skipped.
      /// </summary>
      public GridCell GetCell(int row, int column)
      {
        foreach (GridCell cell in this)
        {
          if (cell == null)
            continue;
          if (cell.FirstRow != row || cell.FirstColumn != column)
            continue;
          return cell;
        }
        return null;
      }
    }
  }
}

#nullable disable
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Design surface for a grid region; rows and columns are addressed by zero-based index into
  /// RowHeights and ColumnWidths.
  /// </summary>
  internal interface IGridDesigner
  {
    GridController GridUI { get; }
    IList<PageReportModel.Length> RowHeights { get; }
    IList<PageReportModel.Length> ColumnWidths { get; }
    ImageTextCaption GetRowHeaderImage(int row);
    CellRegionList Cells { get; }
    void Update();
    object GetComponentForColumn(int columnIndex);
    object GetComponentForRow(int rowIndex);
    CellSelection GetSelection();
    Guid GetUIContext();
    /// <summary>
    /// Sizes grow to at least min and aim for preferred; the contract does not say they shrink.
    /// </summary>
    void IncreaseRowsHeight(System.Collections.ICollection rows, PageReportModel.Length min, PageReportModel.Length preferred);
    void IncreaseColumnsWidth(System.Collections.ICollection cols, PageReportModel.Length min, PageReportModel.Length preferred);

    /// <summary>
    /// Returns whether the specified column can be sized.
    /// </summary>
    /// <param name="columnIndex">The index of the column to be sized.</param>
    /// <returns>Whether the specified column can be sized.</returns>
    bool CanSizeColumn(int columnIndex);

    /// <summary>
    /// Returns whether the specified row can be sized.
    /// </summary>
    /// <param name="rowIndex">The index of the row to be sized.</param>
    /// <returns>Whether the specified row can be sized.</returns>
    bool CanSizeRow(int rowIndex);

    /// <summary>
    /// Assigns the report item to the specified cell.
    /// </summary>
    bool AssignReportItemToCell(PageReportModel.ReportItem reportItem, CellRegion cell);

    /// <summary>
    /// Assigns the data to the specified cell. 
    /// </summary>
    bool AssignDataToCell(DataObjectNavigator navigator, CellRegion cell, CellRegion.DropInsertDirection direction);

    /// <summary>
    /// Returns suitable direction of drop to the cell.
    /// </summary>
    /// <param name="dropTargetCell">If drag is interior, a drop target cell,
    /// otherwise <see langword="null"/>.</param>
    CellRegion.DropInsertDirection GetDropInsertDirection(
      CellRegion dropTargetCell, Point dropMiddleMouseLocation, Point dropStartMouseLocation);

    /// <summary>
    /// Moves the selection by the specified key. 
    /// </summary>
    /// <param name="keyArgs">The arguments specifying key.</param>
    /// <returns>True is selection moved and false otherwise.</returns>
    bool MoveSelection( KeyEventArgs keyArgs );
  }
}

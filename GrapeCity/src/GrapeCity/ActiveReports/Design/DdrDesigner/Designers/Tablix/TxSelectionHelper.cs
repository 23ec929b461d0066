using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;

/// Encapsulates selection of 0 or more cells, exposes matrix of matrix size that stores dimensions of individual selected cells.
internal class TxSelectionHelper
{
  public TablixOperationContext Selection { get; private set; }
  public TxCellDimensions[,] Matrix { get; private set; }
  public TxSelectionHelper(TxViewModel target)
  {
    Selection = target.CreateContext();
    // Sized to the whole table so that spanned indexes can be used directly as positions.
    Matrix = new TxCellDimensions[target.Rows.Count, target.Columns.Count];
    UpdateMatrix(target);
  }

  public void UpdateMatrix(TxViewModel target)
  {
    // Every row and column a selected cell spans gets its own entry, so a cell with RowSpan 2 and
    // ColSpan 3 fills six slots. Slots outside the selection stay null, and the matrix is sized
    // once in the constructor.
    foreach (TxCell cell in Selection.SelectedCells) for (var m = 0; m < cell.ColSpan; m++) for (var k = 0; k < cell.RowSpan; k++)
          Matrix[cell.Row.Index + k, cell.Column.Index + m] = new TxCellDimensions(target, cell.Column.Index + m, cell.Row.Index + k);
  }
}

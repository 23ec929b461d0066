/*
 * Builds a grid of per-slot dimensions for the current tablix selection: the constructor takes the
 * selection context from the view model, sizes the grid to its rows and columns, then fills it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal class TxSizesSnapshot
	{
		public List<Length> ColumnWidths;

		public List<Length> RowHeights;

		public System.Drawing.Size DisplaySize { get; set; }
	}

	internal class TxSelectionHelper
	{
		public Operations.TablixOperationContext Selection { get; private set; }

		public TxCellDimensions[,] Matrix { get; private set; }

		public TxSelectionHelper(TxViewModel vm)
		{
			Selection = vm.CreateContext();
			// Indexed [row, column]; slots outside every selected cell stay null.
			Matrix = new TxCellDimensions[vm.Rows.Count, vm.Columns.Count];
			UpdateMatrix(vm);
		}

		public void UpdateMatrix(TxViewModel vm)
		{
			foreach (TxCell cell in Selection.SelectedCells)
			{
				for (int colOffset = 0; colOffset < cell.ColSpan; colOffset++)
				{
					for (int rowOffset = 0; rowOffset < cell.RowSpan; rowOffset++)
					{
						// Each spanned slot gets its own entry: row 1, column 2 with ColSpan 2
						// fills [1,2] and [1,3].
						var current = new TxCellDimensions(vm, cell.Column.Index + colOffset, cell.Row.Index + rowOffset);
						Matrix[cell.Row.Index + rowOffset, cell.Column.Index + colOffset] = current;
					}
				}
			}
		}
	}
}

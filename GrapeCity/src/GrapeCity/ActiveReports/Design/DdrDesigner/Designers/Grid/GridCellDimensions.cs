namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
	/// <summary>
	/// The display bounds of one grid position (column, row) of a grid view model, relative to
	/// the grid: the widths of the columns and the heights of the rows before it, and its own.
	/// Written from its callers (declared in no file of the tree).
	/// </summary>
	internal sealed class GridCellDimensions
	{
		public GridCellDimensions(GridViewModel viewModel, int column, int row)
		{
			Left = viewModel.GetColumnIntervalWidth(0, column - 1);
			Top = viewModel.GetRowIntervalHeight(0, row - 1);
			Width = viewModel.GetColumnIntervalWidth(column, column);
			Height = viewModel.GetRowIntervalHeight(row, row);
		}

		public int Left { get; }

		public int Top { get; }

		public int Width { get; }

		public int Height { get; }
	}
}

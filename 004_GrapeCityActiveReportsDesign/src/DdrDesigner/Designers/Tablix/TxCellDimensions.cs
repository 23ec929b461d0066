namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// The display bounds of one tablix grid position (column, row), relative to the grid: the
    /// widths of the columns and the heights of the rows before it, and its own. Written from its
    /// callers (declared in no file of the tree).
    /// </summary>
    internal sealed class TxCellDimensions
    {
        public TxCellDimensions(TxViewModel viewModel, int column, int row)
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

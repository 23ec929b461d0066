namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (PageLayout, SheetBuilder, TraversalVisitor): the cells (1-based, as ICellRange
	/// numbers them) that a layout area covers on its sheet.
	/// </summary>
	internal sealed class AreaRenderInfo
	{
		public AreaRenderInfo(int row, int rowCount, int column, int columnCount)
		{
			Row = row;
			RowCount = rowCount;
			Column = column;
			ColumnCount = columnCount;
		}

		public int Row { get; }

		public int RowCount { get; }

		public int Column { get; }

		public int ColumnCount { get; }
	}
}

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.PageReportModel;

	internal sealed class LayoutRow
	{
		public LayoutRow(LayoutGrid grid, Length height)
		{
			Height = height;
			Cells = new LayoutCell[grid.ColumnWidths.Length];
			for (int i = 0; i < Cells.Length; i++)
				Cells[i] = new LayoutCell { Parent = grid };
		}

		public LayoutCell[] Cells { get; }
		public Length Height { get; set; }
		public bool PageBreakBefore { get; set; }
		public bool PageBreakAfter { get; set; }
	}
}

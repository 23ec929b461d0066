namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>Written from its caller (ExcelWorksheet.UpdateCollapsibleData): the outline a toggle gives its rows and columns.</summary>
	internal struct ToggleItem
	{
		public int RowLevel;
		public int ColumnLevel;
		public bool Hidden;
		public bool Collapsed;
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's GrowDirection (written from its callers).
	/// </summary>
	public enum GrowDirection
	{
		Column,
		ColumnReverse,
		Row,
		RowReverse,
		Down,
		Right,
		Left,
		Up,
		Downward,
	}
}

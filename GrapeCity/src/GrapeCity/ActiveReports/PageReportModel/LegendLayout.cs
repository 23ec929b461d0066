namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's LegendLayout (written from its callers).
	/// </summary>
	public enum LegendLayout
	{
		Column,
		AutoTable,
		Row,
	}
}

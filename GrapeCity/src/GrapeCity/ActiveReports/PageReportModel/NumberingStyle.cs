namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's NumberingStyle (written from its callers).
	/// </summary>
	public enum NumberingStyle
	{
		None,
		Decimal,
	}
}

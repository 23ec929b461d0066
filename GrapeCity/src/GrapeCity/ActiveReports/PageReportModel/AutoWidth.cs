namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's AutoWidth (written from its callers).
	/// </summary>
	public enum AutoWidth
	{
		None,
		Proportional,
	}
}

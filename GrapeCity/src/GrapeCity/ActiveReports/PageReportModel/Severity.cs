namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's Severity (written from its callers).
	/// </summary>
	public enum Severity
	{
		Error,
		Warning,
		Info,
		Information,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's CaseSensitivity (written from its callers).
	/// </summary>
	public enum CaseSensitivity
	{
		Auto,
	}
}

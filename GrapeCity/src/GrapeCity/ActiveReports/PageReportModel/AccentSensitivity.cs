namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's AccentSensitivity (written from its callers).
	/// </summary>
	public enum AccentSensitivity
	{
		Auto,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's WidthSensitivity (written from its callers).
	/// </summary>
	public enum WidthSensitivity
	{
		Auto,
	}
}

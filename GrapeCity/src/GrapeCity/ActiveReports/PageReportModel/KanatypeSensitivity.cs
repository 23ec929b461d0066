namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's KanatypeSensitivity (written from its callers).
	/// </summary>
	public enum KanatypeSensitivity
	{
		Auto,
	}
}

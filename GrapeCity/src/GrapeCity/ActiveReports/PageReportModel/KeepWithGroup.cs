namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's KeepWithGroup (written from its callers).
	/// </summary>
	public enum KeepWithGroup
	{
		None = 0,
		Before = 1,
		After = 2,
	}
}

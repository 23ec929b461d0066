namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TargetDevices (written from its callers).
	/// </summary>
	public enum TargetDevices
	{
		All,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// How the title of a chart axis is turned (written from its callers).
	/// </summary>
	public enum AxisTextOrientation
	{
		Auto,
		Horizontal,
		Rotated,
		Stacked
	}
}

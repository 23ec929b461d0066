namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// How the labels of a chart axis are turned (written from its callers).
	/// </summary>
	public enum AxisLabelOrientation
	{
		Auto,
		Horizontal,
		Vertical,
		Angled,
		Rotated,
		Stacked
	}
}

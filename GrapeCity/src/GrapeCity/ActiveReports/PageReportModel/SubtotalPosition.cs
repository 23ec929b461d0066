namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's SubtotalPosition (written from its callers).
	/// </summary>
	public enum SubtotalPosition
	{
		After,
		Before,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's DocumentMapSource (written from its callers).
	/// </summary>
	public enum DocumentMapSource
	{
		None,
		Labels,
		Headings,
		All,
	}
}

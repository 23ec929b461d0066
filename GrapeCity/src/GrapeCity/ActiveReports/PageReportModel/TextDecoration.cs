namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TextDecoration (written from its callers).
	/// </summary>
	public enum TextDecoration
	{
		None,
		Underline,
		Overline,
		LineThrough,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's StyleSheetSource (written from its callers).
	/// </summary>
	public enum StyleSheetSource
	{
		External,
		Embedded,
		EmbeddedResource,
		File,
		EmbeddedStyleSheet,
	}
}

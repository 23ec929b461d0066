namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ImageSource (written from its callers).
	/// </summary>
	public enum ImageSource
	{
		Embedded,
		Database,
		External,
		Sourced,
		Inherit,
		Inherited,
		Field,
	}
}

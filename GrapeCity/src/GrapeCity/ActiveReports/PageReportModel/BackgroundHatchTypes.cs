namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's BackgroundHatchTypes (written from its callers).
	/// </summary>
	public enum BackgroundHatchTypes
	{
		Default,
	}
}

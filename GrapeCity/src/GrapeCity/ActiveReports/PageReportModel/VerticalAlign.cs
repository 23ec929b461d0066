namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's VerticalAlign (written from its callers).
	/// </summary>
	public enum VerticalAlign
	{
		Default,
		Middle,
		Bottom,
		Top,
	}
}

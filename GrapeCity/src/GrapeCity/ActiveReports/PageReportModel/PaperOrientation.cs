namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's PaperOrientation (written from its callers).
	/// </summary>
	public enum PaperOrientation
	{
		Landscape,
		Protrait,
		Portrait,
	}
}

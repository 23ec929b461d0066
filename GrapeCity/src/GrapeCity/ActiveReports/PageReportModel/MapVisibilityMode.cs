namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MapVisibilityMode (written from its callers).
	/// </summary>
	public enum MapVisibilityMode
	{
		Visible,
		Hidden,
		ZoomBased,
	}
}

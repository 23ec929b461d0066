namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ViewerType (written from its callers).
	/// </summary>
	public enum ViewerType
	{
		WebForm,
		Dashboard,
		Report,
		Separated,
		Web,
		ContinuousPages,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ResizeModes (written from its callers).
	/// </summary>
	public enum ResizeModes
	{
		AutoFit,
	}
}

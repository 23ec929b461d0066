namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ReportPartSizeMode (written from its callers).
	/// </summary>
	public enum ReportPartSizeMode
	{
		UserDefined,
		Fixed,
		Resizable,
		NoAutoSize,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ReportPartPropertyType (written from its callers).
	/// </summary>
	public enum ReportPartPropertyType
	{
		String,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ReportParameterUsedInQuery (written from its callers).
	/// </summary>
	public enum ReportParameterUsedInQuery
	{
		Auto,
		True,
		False,
	}
}

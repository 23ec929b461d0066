namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's OrderByDirection (written from its callers).
	/// </summary>
	public enum OrderByDirection
	{
		Asc,
	}
}

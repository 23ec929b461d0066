namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's OrderByCondition (written from its callers).
	/// </summary>
	public enum OrderByCondition
	{
		None,
		Label,
		NoOrder,
		ByLabel,
	}
}

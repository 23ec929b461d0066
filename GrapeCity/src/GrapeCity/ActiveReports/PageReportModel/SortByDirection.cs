namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's SortByDirection (written from its callers).
	/// </summary>
	public enum SortByDirection
	{
		Asc,
		Desc,
		Ascending,
		Descending,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's FilterControls (written from its callers).
	/// </summary>
	public enum FilterControls
	{
		None,
		Auto,
		All,
		Condition,
		ValueAndCondition,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's CollateBy (written from its callers).
	/// </summary>
	public enum CollateBy
	{
		Simple,
		ValueIndex,
		Value,
	}
}

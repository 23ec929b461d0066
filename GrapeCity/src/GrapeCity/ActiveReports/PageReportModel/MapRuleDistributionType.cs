namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MapRuleDistributionType (written from its callers).
	/// </summary>
	public enum MapRuleDistributionType
	{
		Optimal,
		Custom,
	}
}

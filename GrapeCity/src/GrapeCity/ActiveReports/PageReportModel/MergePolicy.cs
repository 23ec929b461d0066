namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MergePolicy (written from its callers).
	/// </summary>
	public enum MergePolicy
	{
		None,
		EqualNull,
		Never,
		Always,
		Restricted,
	}
}

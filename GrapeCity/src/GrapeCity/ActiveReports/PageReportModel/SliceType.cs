namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's SliceType (written from its callers).
	/// </summary>
	public enum SliceType
	{
		Table,
		Reset,
		Set,
		Toggle,
	}
}

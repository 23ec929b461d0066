namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Whether a table row is repeated as a blank row when a fixed-page table fills its page.
	/// </summary>
	public enum RepeatAsBlankRow
	{
		Auto,
		None
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's RepeatBlankRows (written from its callers).
	/// </summary>
	public enum RepeatBlankRows
	{
		None,
		FillPage,
		FillGroup,
		BeforeGroups,
	}
}

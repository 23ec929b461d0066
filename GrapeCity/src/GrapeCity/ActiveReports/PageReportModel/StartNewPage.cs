namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's StartNewPage (written from its callers).
	/// </summary>
	public enum StartNewPage
	{
		None,
		Default,
		Next,
		Odd,
		Even,
		Never,
		OddPage,
		EvenPage,
	}
}

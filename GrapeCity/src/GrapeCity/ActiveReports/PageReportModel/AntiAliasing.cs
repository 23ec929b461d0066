namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's AntiAliasing (written from its callers).
	/// </summary>
	public enum AntiAliasing
	{
		All = 0,
		None = 1,
		Text = 2,
		Graphics = 3,
	}
}

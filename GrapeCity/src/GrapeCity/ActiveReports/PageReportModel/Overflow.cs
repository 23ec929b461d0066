namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's Overflow (written from its callers).
	/// </summary>
	public enum Overflow
	{
		Auto,
		Default,
		Grow,
		Scroll,
		Visible,
		Hidden,
		Clip,
		ScrollH,
		ScrollV,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TextJustify (written from its callers).
	/// </summary>
	public enum TextJustify
	{
		Auto,
		Default,
		Distribute,
		DistributeAllLines,
		No,
		InterCharacter,
	}
}

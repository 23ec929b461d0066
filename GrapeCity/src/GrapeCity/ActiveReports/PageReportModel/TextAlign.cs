namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TextAlign (written from its callers).
	/// </summary>
	public enum TextAlign
	{
		Default,
		General,
		Center,
		Right,
		Left,
		Justify,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TitlePosition (written from its callers).
	/// </summary>
	public enum TitlePosition
	{
		Center,
		Near,
		Far,
	}
}

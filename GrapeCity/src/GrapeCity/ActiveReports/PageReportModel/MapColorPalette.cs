namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MapColorPalette (written from its callers).
	/// </summary>
	public enum MapColorPalette
	{
		Random,
	}
}

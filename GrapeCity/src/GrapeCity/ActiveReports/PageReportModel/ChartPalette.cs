namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's ChartPalette (written from its callers).
	/// </summary>
	public enum ChartPalette
	{
		Default,
		Custom,
		Office,
	}
}

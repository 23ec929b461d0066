namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's BackgroundGradientType (written from its callers).
	/// </summary>
	public enum BackgroundGradientType
	{
		None,
		TopBottom,
		DiagonalLeft,
	}
}

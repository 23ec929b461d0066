namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's BackgroundRepeat (written from its callers).
	/// </summary>
	public enum BackgroundRepeat
	{
		Repeat,
		RepeatY,
		RepeatX,
		NoRepeat,
	}
}

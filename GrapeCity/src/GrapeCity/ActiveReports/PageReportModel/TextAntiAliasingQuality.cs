namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's TextAntiAliasingQuality (written from its callers).
	/// </summary>
	public enum TextAntiAliasingQuality
	{
		High = 0,
		Normal = 1,
		SystemDefault = 2,
	}
}

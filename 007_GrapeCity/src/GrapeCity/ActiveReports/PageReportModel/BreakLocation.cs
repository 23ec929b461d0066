namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's BreakLocation (written from its callers).
	/// </summary>
	[System.Flags]
	public enum BreakLocation
	{
		None = 0,
		Between = 1,
		Start = 2,
		End = 4,
		StartAndEnd = 8,
	}
}

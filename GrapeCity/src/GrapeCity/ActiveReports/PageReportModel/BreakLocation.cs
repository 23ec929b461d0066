namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's BreakLocation (written from its callers). The engine casts them to its
	/// PageBreakLocation, so each has the number of the same name there.
	/// </summary>
	[System.Flags]
	public enum BreakLocation
	{
		None = 0,
		Start = 1,
		End = 2,
		StartAndEnd = 3,
		Between = 4,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's Direction (written from its callers).
	/// </summary>
	public enum Direction
	{
		Backward,
		Forward,
		Horizontal,
		Vertical,
		// The text direction of a report item's Style (Style.DirectionDefault is LTR).
		LTR,
		RTL,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's CheckAlignment (written from its callers).
	/// </summary>
	public enum CheckAlignment
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomRight,
		BottomLeft,
		BottomCenter,
		CenterLeft,
		CenterRight,
		CenterCenter,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's LegendPosition (written from its callers).
	/// </summary>
	public enum LegendPosition
	{
		RightCenter,
		BottomCenter,
		BottomLeft,
		BottomRight,
		LeftBottom,
		LeftCenter,
		LeftTop,
		RightBottom,
		RightTop,
		TopCenter,
		TopLeft,
		TopRight,
		Floating,
	}
}

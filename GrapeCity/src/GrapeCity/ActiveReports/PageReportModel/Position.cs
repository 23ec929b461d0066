namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's Position (written from its callers).
	/// </summary>
	public enum Position
	{
		Auto,
		Length,
		Right,
		Top,
		Bottom,
		Left,
		BottomLeft,
		BottomRight,
		Center,
		TopLeft,
		TopRight,
		X,
		Y,
	}
}

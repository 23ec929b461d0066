namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// The outline a Shape (or a Container's border) is drawn with (written from its callers).
	/// </summary>
	public enum ShapeStyle
	{
		Rectangle,
		RoundRect,
		Ellipse,
		Default
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's BorderDrawingStyle (written from its callers).
	/// </summary>
	public enum BorderDrawingStyle
	{
		None,
		Default,
		Dotted,
		Dashed,
		DotDash,
		DotDotDash,
		Double,
		Solid,
		DashDotLine,
		DashDotDotLine,
		DashDot,
		DashDotDot,
		Groove,
		Inset,
		Outset,
		Ridge,
		WindowInset,
		Transparent,
		Invalid,
		Dot,
		Dash,
		WindowsInset,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Line style of a border, as the report's Style expressions name it.
	/// </summary>
	public enum BorderDrawingStyle
	{
		None,
		Dotted,
		Dashed,
		Solid,
		Double,
		DashDot,
		DashDotDot,
		Groove,
		Ridge,
		Inset,
		WindowInset,
		Outset,
		Transparent,
		// Other names the model's callers use.
		Default,
		DotDash,
		DotDotDash,
		DashDotLine,
		DashDotDotLine,
		Invalid,
		Dot,
		Dash,
		WindowsInset,
	}
}

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The line style of a section report border side. Written from its callers (Border, RtfWriter,
	/// HtmlDecoder, BorderRenderer): Border indexes its thickness and pen tables by these values, so
	/// they stay 0..13 in this order, and readers cast the stored number through byte. The styles after
	/// 13 are the ones ARControl's border compensation names.
	/// </summary>
	public enum BorderLineStyle : byte
	{
		None = 0,
		Solid = 1,
		Dash = 2,
		Dot = 3,
		DashDot = 4,
		DashDotDot = 5,
		Double = 6,
		ThickSolid = 7,
		ThickDash = 8,
		ThickDot = 9,
		ThickDashDot = 10,
		ThickDashDotDot = 11,
		ThickDouble = 12,
		ExtraThickSolid = 13,
		DotDash,
		DotDotDash,
		Hairline,
		Inset,
		DashLargeGap,
		Thick,
		Banded,
		Wavy
	}
}

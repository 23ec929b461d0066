namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// The border styles of the RDL 2008 format, which the designer offers for items that keep that format's
	/// styles (StyleDesigner.SetRdl2008, the map's line layers); the names parse as <see cref="BorderDrawingStyle"/>.
	/// </summary>
	public enum BorderDrawingStyle2008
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
		Outset
	}
}

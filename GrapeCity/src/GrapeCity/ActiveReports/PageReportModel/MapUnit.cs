namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's MapUnit (written from its callers).
	/// </summary>
	public enum MapUnit
	{
		Percentage,
		Point,
		Percent,
		Inch,
		Centimeter,
		Millimeter,
		Pica,
	}
}

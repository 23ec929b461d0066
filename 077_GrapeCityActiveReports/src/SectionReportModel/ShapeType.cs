namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Rectangle is value 0, the default of an unset field.
	/// </summary>
	public enum ShapeType
	{
		Rectangle,

		Ellipse,

		RoundRect
	}
}

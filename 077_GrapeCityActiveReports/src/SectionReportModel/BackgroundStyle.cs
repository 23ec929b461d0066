namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Solid is value 0, the default of an unset field.
	/// </summary>
	public enum BackgroundStyle
	{
		Solid,

		Gradient,

		Pattern 
	}
}

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Horizontal is value 0, the default of an unset field.
	/// </summary>
	public enum GradientStyle
	{
		Horizontal,

		Vertical,

		DiagonalUp,

		DiagonalDown,

		FromCenter,

		FromCorner
	}
}

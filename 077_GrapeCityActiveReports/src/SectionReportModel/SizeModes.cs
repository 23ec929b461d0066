namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Clip is value 0, the default of an unset field.
	/// </summary>
	public enum SizeModes
	{
		Clip,

		Stretch,

		Zoom
	}
}

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Metafile is value 0, the default of an unset field.
	/// </summary>
	public enum ImageTypes
	{
		Metafile,

		PNG
	}
}

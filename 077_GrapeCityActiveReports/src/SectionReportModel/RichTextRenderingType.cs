namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// RTF is value 0; the later members name image output formats.
	/// </summary>
	public enum RichTextRenderingType
	{
		RTF,

		Metafile,

		PNG,

		TransparentPNG
	}
}

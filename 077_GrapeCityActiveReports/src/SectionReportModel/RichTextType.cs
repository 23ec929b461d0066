namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Rtf is value 0, the default of an unset field.
	/// </summary>
	public enum RichTextType
	{
		Rtf,

		Html,

		Text
   }
}

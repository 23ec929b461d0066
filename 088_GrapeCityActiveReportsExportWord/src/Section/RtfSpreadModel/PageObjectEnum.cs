namespace GrapeCity.ActiveReports.Export.Word.Section.RtfSpreadModel
{
	/// <summary>
	/// The kind of a page object the RTF export places on a page.
	/// </summary>
	internal enum PageObjectEnum
	{
		Text,
		Image,
		Line,
		Table
	}
}

namespace GrapeCity.ActiveReports.Rdl.Import
{
	/// <summary>
	/// Whether imported text boxes with rich paragraphs become formatted text (written from its
	/// callers, which combine the old and new option fields with |).
	/// </summary>
	public enum TextBoxConversionType
	{
		None = 0,
		ConvertAll = 1,
		SmartConvert = 2
	}
}

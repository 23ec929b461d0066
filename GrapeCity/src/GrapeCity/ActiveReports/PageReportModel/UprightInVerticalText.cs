namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Which characters stand upright in vertical text (written from its callers; None is the
	/// style's default).
	/// </summary>
	public enum UprightInVerticalText
	{
		None,
		Digits,
		DigitsAndLatinLetters
	}
}

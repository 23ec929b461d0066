namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// LeftToRight is value 0, the default of an unset field.
	/// </summary>
	public enum BarCodeDirection
	{
		LeftToRight,

		RightToLeft,

		TopToBottom,

		BottomToTop
	}
}

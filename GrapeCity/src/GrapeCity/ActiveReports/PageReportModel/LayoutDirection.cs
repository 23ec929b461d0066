namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's LayoutDirection (written from its callers).
	/// </summary>
	public enum LayoutDirection
	{
		RightToLeft,
		LeftToRight,
		Rtl,
		Ltr,
		Vertical,
		LTR,
	}
}

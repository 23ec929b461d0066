namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's WrapMode (written from its callers).
	/// </summary>
	public enum WrapMode
	{
		NoWrap,
		CharWrap,
		WordWrap,
		Word,
		WordWithOverflow,
	}
}

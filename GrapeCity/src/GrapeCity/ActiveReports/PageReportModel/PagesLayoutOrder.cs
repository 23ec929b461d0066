namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's PagesLayoutOrder (written from its callers).
	/// </summary>
	public enum PagesLayoutOrder
	{
		ZOrder,
		NOrder,
		ZPattern,
		NPattern,
		RightThenDown,
	}
}

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Values of the report definition's StyleType (written from its callers).
	/// </summary>
	public enum StyleType
	{
		Common,
		Text,
		Toc,
		TocLevel,
		CheckBox,
		Table,
		Paragraph,
		Run,
		TableOfContent,
		TableOfContentLevel,
		TableCell,
	}
}

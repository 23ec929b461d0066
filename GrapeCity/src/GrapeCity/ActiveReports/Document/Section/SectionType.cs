namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// The kind of a section of a section report, in the order in which the sections stand in the
	/// report's section collection (written from its callers: SectionReport, the section classes and
	/// the layout engine; Page, Odd and Even are the kinds the cross-section lines ask the drawing log for).
	/// </summary>
	public enum SectionType
	{
		ReportHeader,
		PageHeader,
		GroupHeader,
		Detail,
		GroupFooter,
		PageFooter,
		ReportFooter,
		Page,
		Odd,
		Even
	}
}

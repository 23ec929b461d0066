namespace GrapeCity.ActiveReports.Document
{
	/// <summary>
	/// The kind of report region an interactivity scope stands for (written from its callers: InteractivityScope maps the
	/// rendered node's region type to it, the viewer's scope nodes read it).
	/// </summary>
	public enum InteractivityScopeType
	{
		Unknown,
		DataSet,
		List,
		Table,
		Tablix,
		CustomReportItem,
		BandedList,
		Sparkline,
		Chart,
		Group,
		TableGroup,
		RowHierarchy,
		ColumnHierarchy,
		Subreport,
		FownReport
	}
}

namespace GrapeCity.ActiveReports.Chart
{
	// Written for the build: declared nowhere in the tree; the commands that the chart control's DoCommand and the
	// section designer's chart designer verbs name (the members are those their callers use).
	public enum UICommand
	{
		Default,
		New,
		Clear,
		Open,
		OpenXml,
		Save,
		SaveXml,
		Refresh,
		RefreshData,
		Reset,
		Customize,
		Designer,
		Wizard
	}
}

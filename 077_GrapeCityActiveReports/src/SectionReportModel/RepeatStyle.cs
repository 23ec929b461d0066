namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// None is value 0; OnPageIncludeNoDetail is last at 4.
	/// </summary>
	public enum RepeatStyle
	{
		None,

		OnPage,

		OnColumn,

		All,

		OnPageIncludeNoDetail
	}
}

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// None is value 0, the default of an unset field.
	/// </summary>
	public enum SummaryRunning
	{
		None,

		Group,

		All
	}
}

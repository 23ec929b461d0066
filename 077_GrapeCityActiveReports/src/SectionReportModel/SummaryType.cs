namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// None is value 0; PageCount is last at 4.
	/// </summary>
	public enum SummaryType
	{
		None,

		GrandTotal,

		PageTotal,

		SubTotal,

		PageCount
	}
}

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Values run 0 to 3, so Before (1) OR After (2) gives BeforeAfter (3).
	/// </summary>
	public enum NewColumn
	{
		None,

		Before,

		After,

		BeforeAfter
	}
}

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Min and Max have no D counterparts, so the offset varies: DSum is 9 (Sum plus 9) while DVar
	/// is 12 (Var plus 7).
	/// </summary>
	public enum SummaryFunc
	{
		Sum,

		Avg,

		Count,

		Min,

		Max,

		Var,

		VarP,

		StdDev,

		StdDevP,

		DSum,

		DAvg,

		DCount,

		DVar,

		DVarP,

		DStdDev,

		DStdDevP
	}
}

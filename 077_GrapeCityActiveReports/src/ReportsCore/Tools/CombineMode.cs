namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	/// <summary>
	/// Mode for combining section reports and page layouts.
	/// </summary>
	public enum CombineMode
	{
		/// <summary>
		/// Combine subreports in one multipage report. Page settings of resulted report are the same as for the first section report.
		/// </summary>
		[System.Obsolete]
		SubReports,

		/// <summary>
		/// Combine document sections in one multipage report. Page settings of resulted report are determined by the ChangePageSettings option.
		/// </summary>
		ReportSections
	}
}

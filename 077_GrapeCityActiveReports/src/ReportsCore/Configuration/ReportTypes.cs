namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	/// <summary>
	/// Represents the types of reports.
	/// </summary>
	public enum ReportTypes
	{
		/// <summary>
		/// The report in section format.
		/// </summary>
		Section,

		/// <summary>
		/// The report in page format.
		/// </summary>
		Page,

		/// <summary>
		/// The report in RDL format.
		/// </summary>
		[System.Obsolete("This ReportTypes should not be used and will be removed in a future release.")]
		Rdl,

		/// <summary>
		/// A multi-section report in RDL format.
		/// </summary>
		RdlMultiSection,

		/// <summary>
		/// A dashboard report in RDL format.
		/// </summary>
		RdlDashboard
	}
}

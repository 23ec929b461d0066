namespace GrapeCity.ActiveReports.Design.Configuration
{
	/// <summary>
	/// <c>Obsolete</c> Specifies the available report types.
	/// </summary>
	public enum ReportTypes
	{
		/// <summary>
		/// The section report (.rpx).
		/// </summary>
		Section,
		/// <summary>
		/// The page report (.rdlx).
		/// </summary>
		Page,
		/// <summary>
		/// The RDL report (.rdl).
		/// </summary>
		[System.Obsolete("This ReportTypes should not be used and will be removed in a future release.")]
		Rdl,
		/// <summary>
		/// The multi-section report (.rdl).
		/// </summary>
		RdlMultiSection,
		/// <summary>
		/// The dashboard-report (.rdl).
		/// </summary>
		RdlDashboard,
		/// <summary>
		/// The Sample Reports (.rdlx).
		/// </summary>
		SampleReports
	}
}

namespace GrapeCity.ActiveReports.Imports.Rpx
{
	/// <summary>
	/// Report rendering type
	/// </summary>
	public enum ReportType
	{
		/// <summary>
		/// Page report, the default value
		/// </summary>
		Page,
		/// <summary>
		/// RDL report
		/// </summary>
		Rdl
	}
}

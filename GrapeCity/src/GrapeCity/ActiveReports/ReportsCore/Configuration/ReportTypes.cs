using System;

namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
	/// <summary>
	/// Specifies report types accepted by ReportManager.
	/// </summary>
	public enum ReportTypes
	{
		/// <summary>
		/// Section report.
		/// </summary>
		Section,

		/// <summary>
		/// Page report (rdlx).
		/// </summary>
		Page,

		/// <summary>
		/// Rdl report.
		/// </summary>
		[Obsolete("This ReportTypes should not be used and will be removed in a future release.")]
		Rdl,

		/// <summary>
		/// Rdl report containing multiple Section Sub-Reports.
		/// </summary>
		RdlMultiSection,

		/// <summary>
		/// Rdl report containing Page and Section Sub-Reports
		/// </summary>
		RdlDashboard
	}
}

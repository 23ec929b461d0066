using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	/// <summary>
	/// Specifies how report parts are combined.
	/// </summary>
	public enum CombineMode
	{
		/// <summary>
		/// Obsolete. Use SubReports option of Rdl report part instead.
		/// </summary>
		[SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters",
			Justification = "The SubReports option is obsolete.")]
		[Obsolete]
		SubReports,

		/// <summary>
		/// Merges all sections and pages of report.
		/// </summary>
		ReportSections
	}
}

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	/// <summary>
	/// Specifies how a report part is placed relative to the previous one.
	/// </summary>
	public struct LocationOptions
	{
		/// <summary>
		/// Indicates whether a page break is inserted before the part.
		/// </summary>
		public bool PageBreakBefore;

		/// <summary>
		/// The gap before the part.
		/// </summary>
		public Length Gap;
	}
}

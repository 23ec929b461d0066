using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
	/// <summary>
	/// Represents the location options for the report item.
	/// </summary>
	public struct LocationOptions
	{
		/// <summary>
		/// Indicates whether the report item should start on a new page.
		/// </summary>
		public bool PageBreakBefore;

		/// <summary>
		/// The empty space distance between report items on one page.
		/// </summary>
		public Length Gap;
	}
}

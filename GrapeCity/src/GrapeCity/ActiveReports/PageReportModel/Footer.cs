using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents the design of a footers of a report.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class Footer : HeaderFooter
	{
		/// <summary>
		/// Indicates whether the footer should be locked to the bottom of the page.
		/// </summary>
		public bool PrintAtBottom { get; set; }
	}
}

using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents the design of a headers of a report.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class Header : HeaderFooter
	{
		/// <summary>
		/// Gets or sets the value indicating whether a header will be locked to the bottom of a page.
		/// </summary>
		public bool FixedHeader { get; set; }
	}
}

/*
 * Plain data holder for page layout choices: orientation, paper size and margins, plus flags for
 * page header, footer, page numbers, current date and report name.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class PageLayoutSettings
	{
		public PaperOrientation Orientation { get; set; }

		public DesignPaperSize PaperSize { get; set; }

		public Margin MarginValue { get; set; }

		public bool IncludePageHeader { get; set; }

		public bool IncludePageFooter { get; set; }

		public bool ShowPageNumbers { get; set; }

		public bool ShowCurrentDate { get; set; }

		public bool ShowReportName { get; set; }
	}
}

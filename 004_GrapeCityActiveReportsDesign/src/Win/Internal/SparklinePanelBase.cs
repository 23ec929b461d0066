/*
 * Common base for the sparkline pages. It keeps the chart designer, creates the page on the report
 * item's site under the given panel name, and turns on auto-scrolling.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SparklinePanelBase : DesignerActionPage
	{
		protected SparklinePanelBase(SparklineChartDesigner designer, string panelName) : base(designer.ReportItem.Site, panelName)
		{
			Designer = designer;
			// Lets stacked editors taller than the page be scrolled.
			AutoScroll = true;
		}

		/// <summary>
		/// The designer.
		/// </summary>
		public SparklineChartDesigner Designer { get; }

	}
}

/*
 * Base for sparkline designer pages: binds the page to the item's site under a view name, keeps
 * the designer for subclasses and turns on auto-scrolling.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SparklinePanelBase : DesignerActionPage
	{
		protected SparklinePanelBase(SparklineChartDesigner designer, string view)
			: base(designer.ReportItem.Site, view)
		{
			this.Designer = designer;
			this.AutoScroll = true;
		}

		public SparklineChartDesigner Designer { get; }
	}
}

/*
 * The shared base of the sparkline pages. It registers the page with the report item's site under
 * the given name, keeps the designer, and turns on scrolling.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class SparklinePanelBase : DesignerActionPage
	{
		protected SparklinePanelBase(SparklineChartDesigner designer, string componentName): base(designer.ReportItem.Site, componentName)
		{
			Designer = designer;
			AutoScroll = true;
		}
	}
}

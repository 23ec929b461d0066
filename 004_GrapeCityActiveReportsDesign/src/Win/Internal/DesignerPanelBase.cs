/*
 * Common base for the bullet chart designer pages: it creates the action page from the report
 * item's site, enables scrolling and exposes the designer.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DesignerPanelBase : DesignerActionPage
	{
		protected DesignerPanelBase(BulletChartDesigner designer, string name) : base(designer.ReportItem.Site, name)
		{
			this.Designer = designer;
			this.AutoScroll = true;
		}

		protected BulletChartDesigner Designer { get; }
	}
}

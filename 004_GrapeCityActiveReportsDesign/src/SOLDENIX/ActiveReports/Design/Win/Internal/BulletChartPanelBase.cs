/*
 * Base for the bullet chart smart-tag pages: it sites each page on the designer's report item,
 * keeps the designer and scrolls overflowing content.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class BulletChartPanelBase : DesignerActionPage
	{
		protected BulletChartPanelBase(BulletChartDesigner designer, string name) : base(designer.ReportItem.Site, name)
		{
			Designer = designer;
			AutoScroll = true;
		}
	}
}

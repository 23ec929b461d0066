/*
 * Shared base for the bullet chart's smart panel pages: it passes the report item's site and a
 * panel name to DesignerActionPage, keeps the designer for subclasses, and turns on scrolling for
 * tall content.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal class ChartPageBase : DesignerActionPage
	{
		protected ChartPageBase(BulletChartDesigner designer, string panelName) : base(designer.ReportItem.Site, panelName)
		{
			Designer = designer;
			AutoScroll = true;
		}

		public BulletChartDesigner Designer { get; }
	}
}

/*
 * Builds the bullet chart's general panel: a name editor made by a base-class helper and a ToolTip
 * property editor, stacked and added while layout is suspended.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class GeneralPanel : BulletChartPanelBase
	{
		public GeneralPanel(BulletChartDesigner designer)
			: base(designer, "General_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// The name editor comes from the base class helper rather than a direct PropertyEditor
			// binding by property name.
			var nameControl = CreateReportItemNameEditor(Designer.ReportItem);
			var tooltipEditor = new PropertyEditor(ServiceProvider,
				Resources.BulletChartSmartPanelTooltipLabel,
				Designer.ReportItem, 
				"ToolTip");

			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(true, nameControl, tooltipEditor));
			}
		}
	}
}

/*
 * Builds the general page of the bullet chart designer. It stacks an editor for the report item's
 * name above one bound to its ToolTip property.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;

	internal sealed class GeneralPanel : DesignerPanelBase
	{
		public GeneralPanel(BulletChartDesigner designer) : base(designer, "General_Panel")
		{
			this.InitializeControls();
		}

		private void InitializeControls()
		{
			var name = this.CreateReportItemNameEditor(this.Designer.ReportItem);
			var tooltip = new PropertyEditor(this.ServiceProvider, Resources.BulletChartSmartPanelTooltipLabel, this.Designer.ReportItem, "ToolTip");
			// Suspending layout here lets the panel place both editors in a single layout pass.
			using (new LayoutSuspender(this, true))
			{
				this.Controls.Add(this.Stack(true, name, tooltip));
			}
		}
	}
}

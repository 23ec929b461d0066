/*
 * Builds the navigation page of the bullet chart designer. It stacks editors bound to the report
 * item's Label and Bookmark properties.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;

	internal class NavigationPanel : DesignerPanelBase
	{
		public NavigationPanel(BulletChartDesigner designer) : base(designer, "Navigation_Panel")
		{
			this.InitializeControls();
		}

		private void InitializeControls()
		{
			var label = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelDocumentMapLabel, this.Designer.ReportItem, "Label");
			var bookmark = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelBookmarkIDLabel, this.Designer.ReportItem, "Bookmark");
			// Layout stays suspended until both editors are in the panel.
			using (new LayoutSuspender(this, true))
			{
				this.Controls.Add(this.Stack(label, bookmark));
			}
		}
	}
}

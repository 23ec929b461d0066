/*
 * Builds the visibility page of the bullet chart designer. It stacks a VisibilityPanel bound to
 * the report item inside the page.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class VisibilityPanel2 : DesignerPanelBase
	{
		public VisibilityPanel2(BulletChartDesigner designer) : base(designer, "Visibility_Panel")
		{
			this.InitializeControls();
		}

		private void InitializeControls()
		{
			using (new LayoutSuspender(this, true))
			{
				this.Controls.Add(this.Stack(new VisibilityPanel(this.ServiceProvider, this.Designer.ReportItem)));
			}
		}
	}
}

/*
 * Sparkline designer page holding a single visibility editor bound to the report item, added in a
 * stack while layout is suspended.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class VisibilityPanel : SparklinePanelBase
	{
		public VisibilityPanel(SparklineChartDesigner designer) : base(designer, "Visibility_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(new VisibilityEditor2(ServiceProvider, Designer.ReportItem)));
			}
		}
	}
}

/*
 * Builds the visibility page, which holds one report-item visibility editor for the sparkline
 * item, stacked and added while the page's layout is suspended.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SparklineVisibilityPanel : SparklinePanelBase
	{
		public SparklineVisibilityPanel(SparklineChartDesigner designer) : base(designer, "Visibility_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(new ReportItemVisibilityEditor(ServiceProvider, Designer.ReportItem)));
			}
		}
	}
}

/*
 * Sparkline designer page that stacks two property editors, bound by name to the report item's
 * Label and Bookmark properties, under document-map and bookmark ID captions.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class NavigationPanel : SparklinePanelBase
	{
		public NavigationPanel(SparklineChartDesigner designer) : base(designer, "Navigation_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var documentMapControl = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelDocumentMapLabel, Designer.ReportItem, nameof(ReportItem.Label));
			var bookmarkControl = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelBookmarkIDLabel, Designer.ReportItem, nameof(ReportItem.Bookmark));

			// The editors are created first, then added as one stacked group while layout is
			// suspended.
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(documentMapControl, bookmarkControl));
			}
		}
	}
}

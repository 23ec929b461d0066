/*
 * Smart-tag navigation page for a bullet chart: it stacks two editors bound to the report item's
 * Label and Bookmark properties.
 */
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class NavigationPanel2 : BulletChartPanelBase
	{
		public NavigationPanel2(BulletChartDesigner designer) : base(designer, "Navigation_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var documentMapLabelEditor = new PropertyEditor(ServiceProvider, GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelDocumentMapLabel, Designer.ReportItem, "Label");
			var bookmarkIdEditor = new PropertyEditor(ServiceProvider, GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources.SparklineSmartPanelBookmarkIDLabel, Designer.ReportItem, "Bookmark");

			// Layout is suspended while the stacked editors are added.
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(documentMapLabelEditor, bookmarkIdEditor));
			}
		}
	}
}

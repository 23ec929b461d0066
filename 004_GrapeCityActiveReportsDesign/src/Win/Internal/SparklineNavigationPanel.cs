/*
 * Builds the navigation page: two property editors bound to the item's Label and Bookmark
 * properties, captioned as document map and bookmark ID, stacked and added inside a
 * layout-suspended scope.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SparklineNavigationPanel : SparklinePanelBase
	{
		public SparklineNavigationPanel(SparklineChartDesigner designer) : base(designer, "Navigation_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Each editor binds by a property name string, so renaming Label or Bookmark on the
			// report item breaks the binding with no compile error.
			BoundPropertyEditor label = new BoundPropertyEditor(ServiceProvider, Resources.Dashboard.Resources.SparklineSmartPanelDocumentMapLabel, Designer.ReportItem, "Label");
			BoundPropertyEditor bookmark = new BoundPropertyEditor(ServiceProvider, Resources.Dashboard.Resources.SparklineSmartPanelBookmarkIDLabel, Designer.ReportItem, "Bookmark");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(label, bookmark));
			}
		}
	}
}

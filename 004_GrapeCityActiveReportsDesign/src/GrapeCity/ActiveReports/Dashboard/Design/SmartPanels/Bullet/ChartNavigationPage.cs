/*
 * Builds the bullet chart's navigation page: one editor bound to the report item's Label property,
 * captioned as the document map label, and one bound to Bookmark, stacked in that order.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal class ChartNavigationPage : ChartPageBase
	{
		public ChartNavigationPage(BulletChartDesigner designer)
			: base(designer, "Navigation_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Captions come from the sparkline resource strings while the bindings target the
			// bullet chart's own report item.
			var docMapEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SparklineSmartPanelDocumentMapLabel,
				Designer.ReportItem, "Label");
			var bookmarkEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SparklineSmartPanelBookmarkIDLabel,
				Designer.ReportItem, "Bookmark");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(
					docMapEditor,
					bookmarkEditor
				));
			}
		}
	}
}

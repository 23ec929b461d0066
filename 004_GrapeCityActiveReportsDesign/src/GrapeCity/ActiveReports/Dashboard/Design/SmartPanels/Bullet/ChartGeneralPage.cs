/*
 * Builds the bullet chart's general page: a name editor from an inherited helper and a label-above
 * tooltip editor bound to the report item's ToolTip property, stacked together in one control.
 */
using System.Windows.Forms;
using GrapeCity.Enterprise.Data.Expressions;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal sealed class ChartGeneralPage : ChartPageBase
	{
		public ChartGeneralPage(BulletChartDesigner designer) : base(designer, "General_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// This editor comes from a helper inherited through the page base, unlike the tooltip
			// editor, which is built directly.
			var nameEditor = CreateReportItemNameEditor(Designer.ReportItem);
			var tooltipEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BulletChartSmartPanelTooltipLabel,
				Designer.ReportItem, "ToolTip");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(
					true,
					nameEditor,
					tooltipEditor
				));
			}
		}
	}
}

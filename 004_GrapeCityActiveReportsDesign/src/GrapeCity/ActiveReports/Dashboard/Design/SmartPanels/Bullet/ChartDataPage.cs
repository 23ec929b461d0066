/*
 * Builds the bullet chart's data page: two label-above editors bound by name to the report item's
 * Value and TargetValue properties, stacked into one control in that order.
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
	internal class ChartDataPage : ChartPageBase
	{
		/// <summary>
		/// Controls are built right after the base constructor has stored Designer, which they read
		/// for the report item.
		/// </summary>
		public ChartDataPage(BulletChartDesigner designer) : base(designer, "Data_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			var valueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BulletChartSmartPanelValueLabel,
				Designer.ReportItem, "Value");
			var targetValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.BulletChartSmartPanelTargetValueLabel,
				Designer.ReportItem, "TargetValue");

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(valueEditor, targetValueEditor));
			}
		}
	}
}

/*
 * Builds the bullet chart's visibility page, which holds a single VisibilityEditor given the
 * service provider and the report item.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Bullet
{
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Standard design pattern")]
	internal class ChartVisibilityPage : ChartPageBase
	{
		public ChartVisibilityPage(BulletChartDesigner designer) : base(designer, "Visibility_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(
					new VisibilityEditor(ServiceProvider, Designer.ReportItem)
				));
			}
		}
	}
}

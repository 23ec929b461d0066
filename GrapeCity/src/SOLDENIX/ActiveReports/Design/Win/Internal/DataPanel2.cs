/*
 * Builds the bullet chart's data panel from two property editors, one for the report item's Value
 * and one for its TargetValue, stacked in that order.
 */
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	internal class DataPanel2 : BulletChartPanelBase
	{
		public DataPanel2(BulletChartDesigner designer)
			: base(designer, "Data_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Both editors bind by property name to Designer.ReportItem, so an edit in either goes
			// straight to the report item.
			var valueEditBox = new PropertyEditor(ServiceProvider, Resources.BulletChartSmartPanelValueLabel, Designer.ReportItem, "Value");
			var targetControl = new PropertyEditor(ServiceProvider, Resources.BulletChartSmartPanelTargetValueLabel, Designer.ReportItem, "TargetValue");
			using (new LayoutSuspender(this, true))
			{
				Controls.Add(Stack(valueEditBox, targetControl));
			}
		}
	}
}

/*
 * Builds the data page of the bullet chart designer. It binds editors to the report item's Value
 * and TargetValue properties and stacks them in the panel.
 */
using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.Resources.Dashboard;

	#region Data 

	internal class DataPanel : DesignerPanelBase
	{
		public DataPanel(BulletChartDesigner designer) : base(designer, "Data_Panel")
		{
			this.InitializeControls();
		}

		private void InitializeControls()
		{
			var value = new PropertyEditor(this.ServiceProvider, Resources.BulletChartSmartPanelValueLabel, this.Designer.ReportItem, "Value");
			var targetValue = new PropertyEditor(this.ServiceProvider, Resources.BulletChartSmartPanelTargetValueLabel, this.Designer.ReportItem, "TargetValue");
			// Layout is suspended while the stacked editors are added, so the panel is laid out
			// once at the end instead of once per control.
			using (new LayoutSuspender(this, true))
			{
				this.Controls.Add(this.Stack(value, targetValue));
			}
		}
	}

	#endregion
}

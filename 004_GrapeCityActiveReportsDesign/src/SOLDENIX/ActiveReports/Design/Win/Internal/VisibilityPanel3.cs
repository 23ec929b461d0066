using GrapeCity.ActiveReports.Dashboard.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class VisibilityPanel3 : BulletChartPanelBase
	{
		/// <summary>
		/// Registers this page under the name "Visibility_Panel".
		/// </summary>
		public VisibilityPanel3(BulletChartDesigner designer) : base(designer, "Visibility_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			using (new LayoutSuspender(this, true))
			{
				// The only child is a VisibilityEditor2 bound to the report item.
				Controls.Add(Stack(
					new VisibilityEditor2(ServiceProvider, Designer.ReportItem) // Visibility
					));
			}
		}
	}
}

/*
 * Builds the data page of the sparkline settings. It holds an editor bound to the item's
 * SeriesValue property, stacked above a groups editor for the item's first data row grouping, and
 * adds both in one layout-suspended scope.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SparklineDataPanel : SparklinePanelBase
	{
		public SparklineDataPanel(SparklineChartDesigner designer) : base(designer, "Data_Panel")
		{
			InitializeControls();
		}

		private void InitializeControls()
		{
			// Only the first data row grouping is edited here, and its Grouping is what the groups
			// editor changes.
			Grouping dataRowGroup = Designer.ReportItem.CustomData.DataRowGroupings[0].Grouping;
			BoundPropertyEditor lvlValue = new BoundPropertyEditor(ServiceProvider, Resources.Dashboard.Resources.SparklineSmartPanelSeriesValueLabel, Designer.ReportItem, "SeriesValue");
			Control groups = DesignerActionContainersFactory.CreateGroupsEditor(ServiceProvider, dataRowGroup, Designer.ReportItem, Resources.Dashboard.Resources.SparklineSmartPanelGroupEditorLabel);

			// The stack is added while the transaction is alive; the using block disposes it right
			// after the add.
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(Stack(true, lvlValue, groups));
			}
		}
	}
}

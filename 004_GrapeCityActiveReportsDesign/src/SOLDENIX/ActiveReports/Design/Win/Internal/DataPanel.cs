/*
 * Builds the sparkline's data panel: an editor for the item's "SeriesValue" property and a
 * category groups editor, stacked and added under suspended layout.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataPanel : SparklinePanelBase
    {
        public DataPanel(SparklineChartDesigner designer)
            : base(designer, "Data_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            // Uses only the first row grouping of the item's custom data and assumes at least one
            // exists. An empty DataRowGroupings list would make this index throw.
            var grouping = Designer.ReportItem.CustomData.DataRowGroupings[0].Grouping;

            var seriesEditor = new PropertyEditor(ServiceProvider, Resources.SparklineSmartPanelSeriesValueLabel, Designer.ReportItem, "SeriesValue");
            var categoryEditor = DesignerActionUI.DesignerActionContainersFactory.CreateGroupsEditor(ServiceProvider, grouping, Designer.ReportItem, Resources.SparklineSmartPanelGroupEditorLabel);

            using (new LayoutSuspender(this, true))
            {
                Controls.Add(Stack(true, seriesEditor, categoryEditor));
            }
        }
    }
}

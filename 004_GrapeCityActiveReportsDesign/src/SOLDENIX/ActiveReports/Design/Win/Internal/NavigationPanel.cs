/*
 * Builds the sparkline's navigation panel from two property editors bound to the item's "Label"
 * property (captioned as the document map label) and its "Bookmark" property.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class NavigationPanel : SparklinePanelBase
    {
        public NavigationPanel(SparklineChartDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            var labelEditor = new PropertyEditor(ServiceProvider, Design.Resources.Dashboard.Resources.SparklineSmartPanelDocumentMapLabel, Designer.ReportItem, "Label");
            var bookmarkEditor = new PropertyEditor(ServiceProvider, Design.Resources.Dashboard.Resources.SparklineSmartPanelBookmarkIDLabel, Designer.ReportItem, "Bookmark");
            // Both editors are built first and then added as one stacked control while layout is
            // suspended.
            using (new LayoutSuspender(this, true))
            {
                Controls.Add(Stack(labelEditor, bookmarkEditor));
            }
        }
    }
}

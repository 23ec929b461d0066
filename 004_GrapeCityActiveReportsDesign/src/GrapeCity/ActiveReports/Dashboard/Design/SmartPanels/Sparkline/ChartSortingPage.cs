/*
 * Shows a sorting editor filling the page, bound to the sorting of the sparkline's first row
 * grouping.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Sparkline
{
    internal sealed class ChartSortingPage : ChartPageBase
    {
        public ChartSortingPage(SparklineChartDesigner designer)
            : base(designer, "Sorting_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            // Indexes the first grouping directly, so the item needs at least one data row
            // grouping when this page is built.
            var sorting = Designer.ReportItem.CustomData.DataRowGroupings[0].Sorting;

            using (new SuspendLayoutTransaction(this))
            {
                var sortingPanel = DesignerActionContainersFactory.CreateSortingEditor(ServiceProvider, sorting, Designer.ReportItem);
                // The inner suspension covers setting Dock on the new panel before it joins this
                // page.
                using (new SuspendLayoutTransaction(sortingPanel))
                {
                    sortingPanel.Dock = DockStyle.Fill;
                }

                Controls.Add(sortingPanel);
            }
        }
    }
}

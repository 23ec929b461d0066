/*
 * Builds the general sparkline page, stacking a report item name editor, a tooltip editor and a
 * data set name panel. The nested panel lists the data sets of the PageReport that is the designer
 * host's root component in a combo box. It writes the combo's text to the item's
 * CustomData.DataSetName when the selection changes or the combo is validated.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class GeneralPanel : SparklinePanelBase
    {
        public GeneralPanel(SparklineChartDesigner designer) : base(designer, "General_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            var nameEditor = CreateReportItemNameEditor(Designer.ReportItem);
            var tooltipEditor = new PropertyEditor(this.ServiceProvider, Resources.SparklineSmartPanelTooltipLabel, this.Designer.ReportItem, nameof(ISparklineChart.ToolTip));

            var dataSetNameEditor = new DataSetNamePanel(ServiceProvider, Designer.ReportItem);

            using (new LayoutSuspender(this, true))
            {
                this.Controls.Add(Stack(true, nameEditor, tooltipEditor, dataSetNameEditor));
            }
        }

        private sealed partial class DataSetNamePanel : DesignerPanelBase
        {
            /// <summary>
            /// A null argument throws before the combo is filled.
            /// </summary>
            public DataSetNamePanel(IServiceProvider serviceProvider, CustomReportItem reportItem)
            {
                this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
                this._reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
                InitializeComponent();
                InitializeDataSetsCombo();
            }

            /// <summary>
            /// Fills the combo with the names of the report's data sets in collection order, then
            /// shows the name that is currently stored.
            /// </summary>
            private void InitializeDataSetsCombo()
            {
                var datasetName = this._reportItem.CustomData.DataSetName;
                // This is null when there is no designer host or the root is not a PageReport. The
                // list then stays empty, but the stored name is still shown.
                var currentReport = GetCurrentReport();

                using (new LayoutSuspender(this.cbDataSetName))
                {
                    if (currentReport?.Report?.DataSets != null)
                    {
                        for (int i = 0; i < currentReport.Report.DataSets.Count; i++)
                        {
                            var dataSet = currentReport.Report.DataSets[i];
                            this.cbDataSetName.Items.Add(dataSet.Name);
                        }
                    }
                    // A null name shows as an empty box.
                    this.cbDataSetName.Text = datasetName ?? "";
                }
            }

            /// <summary>
            /// Validation commits a name the user typed, while SelectedIndexChanged commits a pick
            /// from the list.
            /// </summary>
            private void cbDataSetName_Validated(object sender, EventArgs e)
            {
                SetDataSetNameOnChart();
            }

            private void cbDataSetName_SelectedIndexChanged(object sender, EventArgs e)
            {
                SetDataSetNameOnChart();
            }

            private void SetDataSetNameOnChart()
            {
                // Writes the text exactly as it is, including an empty string or a name that is
                // not in the list.
                this._reportItem.CustomData.DataSetName = cbDataSetName.Text;
            }

            private GrapeCity.ActiveReports.PageReport GetCurrentReport()
            {
                // Each failed lookup returns null instead of throwing, and the caller copes with
                // that null.
                if (!(this._serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost designerHost))
                {
                    return null;
                }

                if (!(designerHost.RootComponent is GrapeCity.ActiveReports.PageReport report))
                {
                    return null;
                }

                return report;
            }
        }
    }
}

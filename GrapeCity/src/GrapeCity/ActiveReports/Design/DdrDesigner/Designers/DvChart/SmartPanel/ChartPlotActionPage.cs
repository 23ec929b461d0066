/*
 * Shows a smart panel page holding a single action editor for the plot selected in the chart
 * designer, with no heading.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Data Visualization chart item Plot Action designer action page in the smart panel
    /// </summary>
    internal class ChartPlotActionPage : ChartPageBase
    {
        private ActionEditor _actionEditor;

        public ChartPlotActionPage(DvChartDesigner designer)
            : base(designer, "PlotAction_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wraps the selected plot's Config.Action in a DesignAction tied to the chart, so the
        /// editor works on that plot's action.
        /// </summary>
        private void InitializeComponent()
        {
            PageReportModel.DV.Plot plot = ChartDesigner.SelectedPlot.Component;
            this._actionEditor = new ActionEditor(
                this.ServiceProvider,
                new Tools.DesignAction(this.Chart, plot.Config.Action),
                false);

            using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(this._actionEditor);
            }
        }

        /// <inheritdoc />
        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotActionContext;
            }
        }
    }
}

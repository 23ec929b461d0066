/*
 * Shows the axis labels settings as a heading above a child smart panel that
 * DvChartSmartPanelBuilder builds for the chart designer. InitializeComponent creates both
 * controls and replaces the page's contents. It runs again whenever the axis raises TypeChanged,
 * so the child panel is rebuilt for the new axis type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensability.UI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.EventSink;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialog;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAxisLabelsPage : ChartPageBase
    {
        public ChartAxisLabelsPage(DvChartDesigner chartDesigner)
            : base(chartDesigner, false, "AxisLabels_Panel")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clearing first matters because this method runs again on a type change. The fill panel
        /// sits at index 0, so WinForms docks the heading to the top first and gives the panel the
        /// remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this._childPanel = new Services.UI.DesignerActionUI.SmartPanelControl(this.ServiceProvider);
            this._childPanel.WizardGroup = DdrDesigner.Designers.DvChart.SmartPanel.DvChartSmartPanelBuilder.BuildAxisLabelsChildSmartPanel(this.ChartDesigner);
            this._childPanel.Style = Services.UI.DesignerActionUI.SmartPanelStyle.DocumentView;
            this._childPanel.Dock = DockStyle.Fill;

            this._headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);
            this._headingLabel.Text = DvChartSmartPanel.LabelsPageHeading;
            this._headingLabel.Dock = DockStyle.Top;

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.AddRange(new Control[] { this._childPanel, this._headingLabel });
            }
        }

        private void Axis_TypeChanged(object sender, EventArgs e)
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Uses the axis selected at disposal time, so that axis stops calling back into this
            // page.
            AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;
            if (axis != null)
            {
                axis.TypeChanged -= this.Axis_TypeChanged;
            }
            base.Dispose(disposing);
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisLabelsContext; }
        }
    }
}

/*
 * Builds the axis scale page with editors for scale type, minimum, maximum and logarithm base,
 * each bound by name to the selected axis. A ValueChanged handler on the scale type editor keeps
 * the log base editor enabled only while the scale is logarithmic.
 */
using System;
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
    internal class ChartAxisScalePage : ChartPageBase
    {
        public ChartAxisScalePage(DvChartDesigner chartDesigner) 
            : base(chartDesigner, "AxisScale_Panel")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// UpdateLogBaseEditorEnabledStatus is called only after the log base editor exists,
        /// because it sets that editor's Enabled flag. The ValueChanged hookup then keeps the flag
        /// in step with later edits.
        /// </summary>
        private void InitializeComponent()
        {
            AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;
            this._headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

            ComponentProperty axisScaleType = ComponentProperty.Create(axis, "Scale");
            this._axisScaleType = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisScaleTypeLabel, axisScaleType);
            this._axisScaleType.ValueChanged += AxisScaleType_ValueChanged;

            ComponentProperty axisScaleMin = ComponentProperty.Create(axis, "Min");
            this._axisScaleMin = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisMinLabel, axisScaleMin);

            ComponentProperty axisScaleMax = ComponentProperty.Create(axis, "Max");
            this._axisScaleMax = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisMaxLabel, axisScaleMax);

            ComponentProperty axisScaleLogBase = ComponentProperty.Create(axis, "LogBase");
            this._axisScaleLogBase = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AxisLogBaseLabel, axisScaleLogBase);
            this.UpdateLogBaseEditorEnabledStatus();

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                this._headingLabel.Text = DvChartSmartPanel.ScalePageHeading;
                this.Controls.Add(this._headingLabel);
                this.Controls.Add(this._axisScaleType);
                this.Controls.Add(this._axisScaleMin);
                this.Controls.Add(this._axisScaleMax);
                this.Controls.Add(this._axisScaleLogBase);
            }
        }

        private void AxisScaleType_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateLogBaseEditorEnabledStatus();
        }

        private void UpdateLogBaseEditorEnabledStatus()
        {
            // The unboxing cast requires Value to hold a ValueScaleType. For example, Logarithmic
            // enables the log base editor, and Linear or any other type disables it.
            if ((ValueScaleType)this._axisScaleType.Value == ValueScaleType.Logarithmic)
            {
                this._axisScaleLogBase.Enabled = true;
            }
            else
            {
                this._axisScaleLogBase.Enabled = false;
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisScaleContext; }
        }
    }
}

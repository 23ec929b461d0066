/*
 * Builds the axis line page: a show-line checkbox plus color, width and style editors, each bound
 * to a named property through ComponentProperty.Create.
 */
using System;
using System.Drawing;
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
    internal class ChartAxisLinePage : ChartPageBase
    {
        public ChartAxisLinePage(DvChartDesigner chartDesigner) 
            : base(chartDesigner, "AxisLine_Panel")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Color, width and style are bound to axis.LineStyle, while visibility is bound to the
        /// axis itself. Reading axis.LineStyle requires the selected item to be an AxisDesigner;
        /// otherwise axis is null and this throws.
        /// </summary>
        private void InitializeComponent()
        {
            AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;
            this._headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

            this._appearanceGroupLabel = new Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);
            this._appearanceGroupLabel.Text = DvChartSmartPanel.AppearanceGroupLabel;

            ComponentProperty axisLineColor = ComponentProperty.Create(axis.LineStyle, "Color");
            this._axisLineColor = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ColorLabel, axisLineColor);

            ComponentProperty axisLineWeight = ComponentProperty.Create(axis.LineStyle, "Width");
            this._axisLineWeight = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, axisLineWeight);

            ComponentProperty axisLineStyle = ComponentProperty.Create(axis.LineStyle, "Style");
            this._axisLineStyle = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.StyleLabel, axisLineStyle);

            ComponentProperty axisLineVisible = ComponentProperty.Create(axis, "AxisLine");
            this._axisLineVisible = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.ShowLineCheckLabel, axisLineVisible);

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                this._headingLabel.Text = DvChartSmartPanel.LinePageHeading;
                this.Controls.Add(this._headingLabel);
                this.Controls.Add(this._axisLineVisible);
                this.Controls.Add(this._appearanceGroupLabel);
                this.Controls.Add(this._axisLineColor);
                this.Controls.Add(this._axisLineWeight);
                this.Controls.Add(this._axisLineStyle);
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisLineContext; }
        }
    }
}

/*
 * Builds the axis layout page from editors for the selected axis's overlapping-label mode,
 * relative size, reversed flag, origin and position. Each TypedValueEditor is bound to one named
 * axis property through ComponentProperty.Create.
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
    internal class ChartAxisLayoutPage : ChartPageBase
    {
        public ChartAxisLayoutPage(DvChartDesigner chartDesigner) 
            : base(chartDesigner, "AxisLayout_Panel")
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The axis is read from the designer's selection once, during construction. Controls are
        /// added heading first, then each group label followed by its editors.
        /// </summary>
        private void InitializeComponent()
        {
            AxisDesigner axis = this.ChartDesigner.SelectedItem as AxisDesigner;
            this._headingLabel = new Services.UI.DesignerActionUI.Controls.ChildPanelHeadingLabel(this.ServiceProvider);

            ComponentProperty overlappingLabels = ComponentProperty.Create(axis, "OverlappingLabels");
            this._axisOverlappingLabels = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OverlappingLabelsModeLabel, overlappingLabels);

            this._positionGroupLabel = new Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);
            this._positionGroupLabel.Text = DvChartSmartPanel.PositionGroupLabel;
            this._relativeSizeEditorLabel = new Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel(this.ServiceProvider);
            this._relativeSizeEditorLabel.Text = DvChartSmartPanel.SizeLabel;
            this._relativeSizeEditor = new DvChart.SmartPanel.RelativeSizeEditor(this.ServiceProvider, axis);

            ComponentProperty axisOrigin = ComponentProperty.Create(axis, "Origin");
            this._axisOrigin = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OriginLabel, axisOrigin);

            ComponentProperty axisPosition = ComponentProperty.Create(axis, "Position");
            this._axisPosition = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PositionLabel, axisPosition);

            ComponentProperty axisReversed = ComponentProperty.Create(axis, "Reversed");
            this._axisReversed = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.ReversedLabel, axisReversed);

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                this._headingLabel.Text = DvChartSmartPanel.LayoutPageHeading;
                this.Controls.Add(this._headingLabel);
                this.Controls.Add(this._axisOverlappingLabels);
                this.Controls.Add(this._relativeSizeEditorLabel);
                this.Controls.Add(this._relativeSizeEditor);
                this.Controls.Add(this._positionGroupLabel);
                this.Controls.Add(this._axisReversed);
                this.Controls.Add(this._axisOrigin);
                this.Controls.Add(this._axisPosition);
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisLayoutContext; }
        }
    }
}

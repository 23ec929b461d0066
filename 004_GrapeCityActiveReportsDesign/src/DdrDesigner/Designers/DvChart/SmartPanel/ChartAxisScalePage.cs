/*
 * Builds the axis scale page, with editors for scale type, minimum, maximum and logarithm base,
 * all bound to the selected axis designer. The log-base editor is enabled only while the scale
 * type is Log. That state is set once at build time and set again whenever the scale-type editor
 * reports a change.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAxisScalePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _axisScaleType;
        private TypedValueEditor _axisScaleMin;
        private TypedValueEditor _axisScaleMax;
        private TypedValueEditor _axisScaleLogBase;

        public ChartAxisScalePage(DvChartDesigner chartDesigner)
            : base(chartDesigner, "AxisScale_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var axisDesigner = ChartDesigner.SelectedItem as AxisDesigner;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _axisScaleType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.AxisScaleTypeLabel, ComponentProperty.Create(axisDesigner, nameof(axisDesigner.Scale)));
            _axisScaleType.ValueChanged += AxisScaleType_ValueChanged;

            _axisScaleMin = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.AxisMinLabel, ComponentProperty.Create(axisDesigner, nameof(axisDesigner.Min)));
            _axisScaleMax = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.AxisMaxLabel, ComponentProperty.Create(axisDesigner, nameof(axisDesigner.Max)));
            _axisScaleLogBase = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.AxisLogBaseLabel,
                ComponentProperty.Create(axisDesigner, nameof(axisDesigner.LogBase)));

            UpdateLogBaseEditorEnabledStatus();

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.ScalePageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_axisScaleType);
                Controls.Add(_axisScaleMin);
                Controls.Add(_axisScaleMax);
                Controls.Add(_axisScaleLogBase);
            }
        }

        private void AxisScaleType_ValueChanged(object? sender, EventArgs e)
        {
            UpdateLogBaseEditorEnabledStatus();
        }

        private void UpdateLogBaseEditorEnabledStatus()
        {
            // The editor value is unboxed to ValueScaleType, so switching from any other type to
            // Log enables the log-base editor and switching back disables it.
            if ((ValueScaleType)_axisScaleType.Value == ValueScaleType.Log)
            {
                _axisScaleLogBase.Enabled = true;
            }
            else
            {
                _axisScaleLogBase.Enabled = false;
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisScaleContext; }
        }
    }
}

/*
 * Builds the smart-panel page for one chart axis line. A show-line checkbox is bound to the axis
 * designer's AxisLine, and the color, width and style editors are bound to its LineStyle object.
 * All bindings are made once in the constructor, so the page shows the axis that was selected when
 * it was built.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAxisLinePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;

        private ControlGroupHeadingLabel _appearanceGroupLabel;
        private TypedValueEditor _axisLineColor;
        private TypedValueEditor _axisLineWeight;
        private TypedValueEditor _axisLineStyle;
        private TypedValueEditor _axisLineVisible;

        public ChartAxisLinePage(DvChartDesigner chartDesigner)
            : base(chartDesigner, "AxisLine_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var axisDesigner = ChartDesigner.SelectedItem as AxisDesigner;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _appearanceGroupLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.AppearanceGroupLabel
            };
            _axisLineColor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.ColorLabel, ComponentProperty.Create(axisDesigner.LineStyle, nameof(axisDesigner.LineStyle.Color)));
            _axisLineWeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.WidthLabel, ComponentProperty.Create(axisDesigner.LineStyle, nameof(axisDesigner.LineStyle.Width)));
            _axisLineStyle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.StyleLabel, ComponentProperty.Create(axisDesigner.LineStyle, nameof(axisDesigner.LineStyle.Style)));
            _axisLineVisible = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.ShowLineCheckLabel, ComponentProperty.Create(axisDesigner, nameof(axisDesigner.AxisLine)));

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.LinePageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_axisLineVisible);
                Controls.Add(_appearanceGroupLabel);
                Controls.Add(_axisLineColor);
                Controls.Add(_axisLineWeight);
                Controls.Add(_axisLineStyle);
            }
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisLineContext; }
        }
    }
}

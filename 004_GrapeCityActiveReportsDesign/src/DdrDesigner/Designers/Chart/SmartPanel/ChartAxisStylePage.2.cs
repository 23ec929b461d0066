/*
 * Builds the axis "LineStyle" page. It pairs a border editor on a caller-supplied StyleDesigner
 * with an end-cap editor on SelectedAxis. On an axis change, both editors are rebound rather than
 * recreated.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed partial class ChartAxisStylePage : ChartAxisPageBase
    {
        /// <summary>
        /// Constructs chart Axis Line Style node by Axis object
        /// </summary>
        public ChartAxisStylePage(StyleDesigner designer, ChartDesigner chart, bool categoryAxis) : base(chart, categoryAxis, "LineStyle_Panel")
        {
            InitializeComponent(designer);
        }

        private void InitializeComponent(StyleDesigner designer)
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _axisStyleEditor = new StyleBorderEditor(ServiceProvider, designer, Chart, true, ChartAxesSmartPanel.AxisBorder, null, true);
            _axisEndCapEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.AxisStyleEndCap, SelectedAxis, AxisEndCapPropertyName);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartAxesSmartPanel.AxisLineStyleTitle;
                _axisEndCapEditor.Indentions = 1;

                Controls.Add(_headingLabel);
                Controls.Add(_axisStyleEditor);
                Controls.Add(_axisEndCapEditor);
            }
        }

        protected override void OnSelectedAxisChanged()
        {
            // A new designer is sited on the chart and wraps the new axis's Style, because the
            // current one still edits the previous axis's style.
            var designer = new StyleDesigner(SelectedAxis.Style, Chart) { Site = Chart.Site };
            _axisStyleEditor.RebindStyle(designer);
            _axisEndCapEditor.ComponentProperty = ComponentProperty.Create(SelectedAxis, AxisEndCapPropertyName);
        }
    }
}

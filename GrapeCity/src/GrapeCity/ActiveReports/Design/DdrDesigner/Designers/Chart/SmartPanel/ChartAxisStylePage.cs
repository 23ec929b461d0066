/*
 * Edits an axis line's border style and its end cap. The border editor starts on the StyleDesigner
 * passed in by the caller. When the axis changes, a new StyleDesigner over the selected axis's
 * Style is built and rebound. The end-cap editor is simply rebound to the new axis.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using Res = GrapeCity.ActiveReports.Design.Resources.ChartAxesSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed class ChartAxisStylePage : ChartAxisPageBase
    {
        private StyleBorderEditor _axisStyleEditor;
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _axisEndCapEditor;
        /// <summary>
        /// The constructor binding and the rebind share this name, so both always target the same
        /// property.
        /// </summary>
        private const string AxisEndCapPropertyName = "AxisEndCap";

        public ChartAxisStylePage(StyleDesigner chartDlgStyle, ChartDesigner axisDesigner, bool xAxis)
            : base(axisDesigner, xAxis, "LineStyle_Panel")
        {
            InitializeComponent(chartDlgStyle);
        }

        private void InitializeComponent(StyleDesigner chartDlgStyle)
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _axisStyleEditor = new StyleBorderEditor(ServiceProvider, chartDlgStyle,
                Chart, true, Res.AxisBorder, null, true);
            _axisEndCapEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Res.AxisStyleEndCap, SelectedAxis, AxisEndCapPropertyName);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = Res.AxisLineStyleTitle;
                _axisEndCapEditor.Indentions = 1;
                Controls.Add(_headingLabel);
                Controls.Add(_axisStyleEditor);
                Controls.Add(_axisEndCapEditor);
            }
        }

        protected override void OnSelectedAxisChanged()
        {
            // The new designer takes the chart's Site, so it is sited like the chart it edits.
            StyleDesigner chartDlgStyle = new StyleDesigner(SelectedAxis.Style, Chart) { Site = Chart.Site };
            _axisStyleEditor.RebindStyle(chartDlgStyle);
            _axisEndCapEditor.ComponentProperty = ComponentProperty.Create(SelectedAxis, AxisEndCapPropertyName);
        }
    }
}

/*
 * Builds the legend title page, with a text editor for the selected legend's Title and a font
 * editor for its TitleStyle. Both are placed under a heading in the base class's vertical stack.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartLegendTitlePage : ChartPageBase
    {
        public ChartLegendTitlePage(DvChartDesigner chartDesigner)
            : base(chartDesigner, "Title_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            LegendSeriesDesigner chartObj = ChartDesigner.SelectedItem as LegendSeriesDesigner;
            var title = ComponentProperty.Create(chartObj, "Title");
            _typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, title);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            _styleFontEditor = new StyleFontEditor(ServiceProvider, chartObj.TitleStyle, Chart, true, true, true);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.TitlePageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_typedValueChartTitle);
                Controls.Add(_styleFontEditor);
            }
        }

        public override System.Guid UserContext => Win.Internal.SmartPanelContexts.DvChartLegendTitleContext;
    }
}

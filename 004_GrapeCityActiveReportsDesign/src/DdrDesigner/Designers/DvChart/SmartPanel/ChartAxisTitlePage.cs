/*
 * Builds the axis title page under one heading. A text editor is bound to the axis designer's
 * Title, and a font editor and a padding editor are both bound to its TitleStyle.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAxisTitlePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _axisTitle;
        private StyleFontEditor _styleFontEditor;
        private ControlGroupHeadingLabel _paddingEditorLabel;
        private PaddingEditControl _paddingEditor;

        public ChartAxisTitlePage(DvChartDesigner chartDesigner)
            : base(chartDesigner, false, "AxisTitle_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var axisDesigner = ChartDesigner.SelectedItem as AxisDesigner;
            _axisTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.TitleTextLabel, ComponentProperty.Create(axisDesigner, nameof(axisDesigner.Title)));
            _styleFontEditor = new StyleFontEditor(ServiceProvider, axisDesigner.TitleStyle, Chart, true, true, true);

            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.PaddingGroupLabel
            };
            _paddingEditor = new PaddingEditControl(ServiceProvider, axisDesigner.TitleStyle.Padding);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.TitlePageHeading,
            };

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, _headingLabel, _axisTitle, _styleFontEditor, _paddingEditorLabel, _paddingEditor)!);
                AutoScroll = true;
            }            
        }

        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartAxisTitleContext; }
        }
    }
}

/*
 * Shows a heading and two label-above value editors for the Title and Height properties of the
 * chart's header or footer, chosen by the constructor flag. The flag also selects the matching
 * context identifier.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Smart panel page that edits the title and height of a chart header or footer.
    /// </summary>
    internal class ChartHeaderFooterGeneralPage : ChartPageBase
    {
        private TypedValueEditor _typedValueChartTitle;
        private TypedValueEditor _typedValueHeight;
        private ChildPanelHeadingLabel _headingLabel;
        private bool _IsHeader;

        public ChartHeaderFooterGeneralPage(DvChartDesigner chartDesigner, bool isHeader)
            : base(chartDesigner, "General_Panel")
        {
            _IsHeader = isHeader;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            HeaderFooterDesigner designer = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;           
            ComponentProperty chartTitleProperty = ComponentProperty.Create(designer, "Title");
            _typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, chartTitleProperty);
            ComponentProperty heightProperty = ComponentProperty.Create(designer, "Height");
            _typedValueHeight = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HeightLabel, heightProperty);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.GeneralPageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_typedValueChartTitle);
                Controls.Add(_typedValueHeight);
            }
        }
        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? SmartPanelContexts.DvChartHeaderGeneralContext : SmartPanelContexts.DvChartFooterGeneralContext;
            }
        }
    }
}

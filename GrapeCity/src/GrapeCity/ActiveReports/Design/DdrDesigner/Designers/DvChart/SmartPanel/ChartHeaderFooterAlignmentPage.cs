/*
 * Builds the alignment page for a chart header or footer. It has a heading, horizontal and
 * vertical alignment editors bound to the HAlign and VAlign properties of the designer's Text, and
 * a labelled padding editor bound to the designer's Padding. All controls are created once from
 * the constructor and added inside a suspended layout, so the page lays out only after every
 * control is present.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Smart panel page that edits the alignment and padding of a chart header or footer.
    /// </summary>
    internal class ChartHeaderFooterAlignmentPage : ChartPageBase
    {
        private TypedValueEditor _typedValueTitleHAlignment;
        private TypedValueEditor _typedValueTitleVAlignment;
        private ChildPanelHeadingLabel _headingLabel;
        private PaddingEditControl _paddingEditor;
        private ControlGroupHeadingLabel _paddingEditorLabel;
        private bool _IsHeader;

        public ChartHeaderFooterAlignmentPage(DvChartDesigner chartDesigner, bool isHeader)
            : base(chartDesigner, "Alignment_Panel")
        {
            // The flag must be set before InitializeComponent, which reads it to choose the header
            // or footer designer.
            _IsHeader = isHeader;
            InitializeComponent();
        }

        /// <summary>
        /// Controls.Clear runs first, so the page ends up holding exactly five controls in the
        /// order added: heading, horizontal alignment, vertical alignment, padding label, then
        /// padding editor.
        /// </summary>
        private void InitializeComponent()
        {
            HeaderFooterDesigner designer = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;
            var alignmentHProperty = ComponentProperty.Create(designer.Text, "HAlign");
            _typedValueTitleHAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HorizontalAlignmentLabel, alignmentHProperty);
            var alignmentVProperty = ComponentProperty.Create(designer.Text, "VAlign");
            _typedValueTitleVAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.VerticalAlignmentLabel, alignmentVProperty);
            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };
            _paddingEditor = new PaddingEditControl(ServiceProvider, designer.Padding);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.AlignmentPageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_typedValueTitleHAlignment);
                Controls.Add(_typedValueTitleVAlignment);
                Controls.Add(_paddingEditorLabel);
                Controls.Add(_paddingEditor);
            }
        }

        public override Guid UserContext
        {
            get
            {
                // Header and footer instances of this page report distinct contexts, so the same
                // page type serves both.
                return _IsHeader ? SmartPanelContexts.DvChartHeaderAlignmentContext : SmartPanelContexts.DvChartFooterAlignmentContext;
            }
        }
    }
}

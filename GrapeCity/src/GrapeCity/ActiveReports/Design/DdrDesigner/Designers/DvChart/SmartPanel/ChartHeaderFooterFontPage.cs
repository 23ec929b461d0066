/*
 * Shows a heading and a font editor bound to the text style of the chart's header or footer,
 * chosen once by the constructor flag. The same flag selects the header or footer font context
 * identifier, so one class serves both.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    /// <summary>
    /// Smart panel page that edits the font of a chart header or footer.
    /// </summary>
    internal class ChartHeaderFooterFontPage : ChartPageBase
    {
        private StyleFontEditor _styleFontEditor;
        private ChildPanelHeadingLabel _headingLabel;
        private bool _IsHeader;

        public ChartHeaderFooterFontPage(DvChartDesigner chartDesigner, bool isHeader)
            : base(chartDesigner, "Font_Panel")
        {
            _IsHeader = isHeader;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            HeaderFooterDesigner designer = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;           
            _styleFontEditor = new StyleFontEditor(ServiceProvider, designer.Text.Style, Chart, true, true, false);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.FontPageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_styleFontEditor);
            }
        }

        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? SmartPanelContexts.DvChartHeaderFontContext : SmartPanelContexts.DvChartFooterFontContext;
            }
        }
    }
}

/*
 * Builds a smart-panel page with a single font editor, under a heading, bound to the text style of
 * the chart header or footer as chosen by isHeader.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartHeaderFooterFontPage : ChartPageBase
    {
        public ChartHeaderFooterFontPage(DvChartDesigner designer, bool isHeader)
            : base(designer, "Font_Panel")
        {
            _IsHeader = isHeader;
            // _IsHeader is assigned first because InitializeComponent reads it to pick the item.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var item = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

            _styleFontEditor = new StyleFontEditor(ServiceProvider, item.Text.Style, Chart, true, true, false);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.FontPageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_styleFontEditor);
            }
        }

        /// <summary>
        /// Header and footer font pages report separate contexts.
        /// </summary>
        public override Guid UserContext => _IsHeader ? SmartPanelContexts.DvChartHeaderFontContext : SmartPanelContexts.DvChartFooterFontContext;
    }
}

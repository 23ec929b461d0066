/*
 * Builds a smart-panel page for the chart header or footer, chosen by isHeader, holding a border
 * editor and a background fill editor for that item under a heading.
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
    internal class ChartHeaderFooterAppearancePage : ChartPageBase
    {
        public ChartHeaderFooterAppearancePage(DvChartDesigner designer, bool isHeader)
            : base(designer, "Appearance_Panel")
        {
            _IsHeader = isHeader;
            // _IsHeader is assigned first because InitializeComponent reads it to choose between
            // Header and Footer.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var item = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

            _styleBorderEditor = new LineStyleEditor(ServiceProvider, item.Border, DvChartSmartPanel.BorderGroupLabel);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, item.BackgroundColor, Chart, true, false);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.AppearancePageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_styleBorderEditor);
                this.Controls.Add(_styleFillEditor);
            }
        }
        public override Guid UserContext => _IsHeader ? SmartPanelContexts.DvChartHeaderAppearanceContext : SmartPanelContexts.DvChartFooterAppearanceContext;
    }
}

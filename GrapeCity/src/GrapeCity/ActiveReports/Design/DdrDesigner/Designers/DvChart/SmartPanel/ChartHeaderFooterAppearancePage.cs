/*
 * Shows a heading, a border editor and a background fill editor on one smart panel page. All three
 * are bound to the chart's header or footer designer, chosen once by the constructor flag. The
 * same flag also picks which context identifier the page reports, so one class serves both header
 * and footer.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Smart panel page that edits the border and fill of a chart header or footer.
    /// </summary>
    internal class ChartHeaderFooterAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private LineStyleEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;
        private bool _IsHeader;

        public ChartHeaderFooterAppearancePage(DvChartDesigner chartDesigner, bool isHeader)
            : base(chartDesigner, "Appearance_Panel")
        {
            // The flag must be stored before InitializeComponent runs, because that method reads
            // it to choose between the header and footer designer.
            _IsHeader = isHeader;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            HeaderFooterDesigner designer = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

             _styleBorderEditor = new LineStyleEditor(ServiceProvider, designer.Border, DvChartSmartPanel.BorderGroupLabel);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, designer.BackgroundColor, Chart, true, false);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.AppearancePageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_styleBorderEditor);
                Controls.Add(_styleFillEditor);
            }
        }

        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? SmartPanelContexts.DvChartHeaderAppearanceContext : SmartPanelContexts.DvChartFooterAppearanceContext;
            }
        }
    }
}

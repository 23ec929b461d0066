/*
 * Edits the border and background fill of the chart header or footer, as picked by the constructor
 * flag, under an appearance heading. The same flag picks the help context returned by UserContext.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartHeaderFooterAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private LineStyleEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;
        bool _IsHeader = false;
        public ChartHeaderFooterAppearancePage(DvChartDesigner dvDesigner, bool IsHeader) :
            base(dvDesigner, "Appearance_Panel")
        {
            // This is assigned before InitializeComponent because that method reads it to choose
            // the sub-item.
            _IsHeader = IsHeader;
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            var chartSubItemDesigner = _IsHeader ? ((DvChartDesigner)ChartDesigner).Header : ((DvChartDesigner)ChartDesigner).Footer;
            _styleBorderEditor = new LineStyleEditor(ServiceProvider, chartSubItemDesigner.Border, DvChartSmartPanel.BorderGroupLabel);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, chartSubItemDesigner.BackgroundColor, Chart, true);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = DvChartSmartPanel.AppearancePageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_styleBorderEditor);
                this.Controls.Add(_styleFillEditor);
            }
        }
        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? ChartUserContexts.DvChartHeaderAppearanceContext : ChartUserContexts.DvChartFooterAppearanceContext;
            }
        }
    }
}

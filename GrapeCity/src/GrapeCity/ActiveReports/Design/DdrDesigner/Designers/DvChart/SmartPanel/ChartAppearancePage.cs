/*
 * Smart-panel page for a chart's appearance: a heading above border and background-fill editors,
 * with the page tied to the chart-area context.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private StyleBorderEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;

        public ChartAppearancePage(DvChartDesigner chartDesigner) : base(chartDesigner, "Appearance_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both editors share one StyleDesigner bound to Chart.Style and given the chart's Site, so
        /// border and fill edits go through the same designer. The page's existing controls are
        /// cleared, and the three controls are added in order, while layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            var styleDesigner = new StyleDesigner(Chart.Style, Chart) { Site = Chart.Site };

            _styleBorderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, styleDesigner, Chart, true, false);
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

        public override System.Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartAreaContext;
            }
        }
    }
}

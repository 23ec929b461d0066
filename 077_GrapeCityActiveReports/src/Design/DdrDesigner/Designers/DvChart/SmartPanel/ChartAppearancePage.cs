/*
 * Builds the chart smart panel's appearance page with a heading above a border editor and a
 * background-fill editor. One StyleDesigner over the chart's Style, given the chart's component
 * site, drives both editors.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private StyleBorderEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;

        public ChartAppearancePage(DvChartDesigner designer) : base(designer, "Appearance_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls.Clear runs before adding, so the page holds exactly the heading, border editor
        /// and fill editor, in that order. The layout transaction holds back layout until all three
        /// are in.
        /// </summary>
        void InitializeComponent()
        {
            var styleDesigner = new StyleDesigner(Chart.Style, Chart)
            {
                Site = ((IComponent)Chart).Site
            };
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

        public override Guid UserContext => ChartUserContexts.DvChartAreaContext;
    }
}

/*
 * Builds the appearance page of the chart smart panel: a heading plus a border editor and a
 * background-fill editor. Both editors edit the chart's own style through one shared
 * StyleDesigner.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Core.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Style;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls.ChartEditor;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private StyleBorderEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;
        public ChartAppearancePage(DvChartDesigner chartDesigner) : base(chartDesigner, "Appearance_Panel")
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs from the constructor after the base constructor has set Chart and ServiceProvider.
        /// Existing child controls are cleared, and the heading, border editor and fill editor are
        /// added in that order while layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            StyleDesigner styleDesigner = new StyleDesigner(Chart.Style, Chart) { Site = Chart.Site };
            _styleBorderEditor = new StyleBorderEditor(ServiceProvider, styleDesigner, Chart);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, styleDesigner, Chart, true, false);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _headingLabel.Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DvChart.AppearancePageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_styleBorderEditor);
                this.Controls.Add(_styleFillEditor);
            }
        }
        public override Guid UserContext => SmartPanelContexts.DvChartAreaContext;
    }
}

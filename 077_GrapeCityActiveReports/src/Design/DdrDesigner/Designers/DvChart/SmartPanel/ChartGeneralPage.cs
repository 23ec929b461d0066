/*
 * Builds a page with a heading label followed by one editor constructed for the chart; the
 * controls are created once in the constructor, and the page reports a fixed context Guid.
 */
using System;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartGeneralPage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private ReportItemNameTooltipDataSetNameEditor _generalInfoEditor;

        public ChartGeneralPage(DvChartDesigner chartAdorner) : base(chartAdorner, "General_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _generalInfoEditor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Chart);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.GeneralPageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_generalInfoEditor);
            }
        }

        public override Guid UserContext
        {
            get { return ChartUserContexts.DvChartGeneralContext; }
        }
    }
}

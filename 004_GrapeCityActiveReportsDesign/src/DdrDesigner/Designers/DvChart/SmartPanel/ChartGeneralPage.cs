/*
 * Shows the chart's general properties as a heading label followed by one
 * ReportItemNameTooltipDataSetNameEditor built over the chart.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;
using PlotType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Displays chart general properties
    /// </summary>
    internal class ChartGeneralPage : ChartPageBase
    {
        ReportItemNameTooltipDataSetNameEditor _generalInfoEditor;
        ChildPanelHeadingLabel _headingLabel;

        #region constructors
        public ChartGeneralPage(DvChartDesigner designer)
          : base(designer, "General_Panel")
        {
            InitializeComponent();
        }
        #endregion
        #region initialization
        /// <summary>
        /// Clearing first leaves the page with exactly these two controls, the heading first and
        /// then the editor.
        /// </summary>
        void InitializeComponent()
        {
            _generalInfoEditor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Chart);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = DvChartSmartPanel.GeneralPageHeading;
                Controls.Add(_headingLabel);
                Controls.Add(_generalInfoEditor);
            }
        }
        public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartGeneralContext;
        #endregion
    }
}

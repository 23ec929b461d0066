/*
 * Smart-panel page for the chart's general settings: it clears its own controls, then hosts one
 * editor built from the designer's service provider and the chart. It reports the chart data
 * context, not a separate one, as its user context.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utilities;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Services;
using GrapeCity.ActiveReports.Design.Win.Utility;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal sealed class ChartGeneralPage : ChartPageBase
    {
        public ChartGeneralPage(ChartDesigner chartDesigner)
          : base(chartDesigner, "General_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                var editor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, this.Chart);
                this.Controls.Add(editor);
            }
        }

        public override Guid UserContext => SmartPanelContexts.ChartSPDataContext;
    }
}

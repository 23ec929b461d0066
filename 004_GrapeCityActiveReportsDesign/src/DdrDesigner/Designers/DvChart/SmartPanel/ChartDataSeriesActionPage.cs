/*
 * Page for editing a data series action that is passed in at construction. The action is wrapped
 * in a DesignAction tied to the chart and shown in a single ActionEditor. The editor is not kept
 * in a field, so this page cannot later rebind it to another action.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartDataSeriesActionPage : ChartPageBase
    {
        public ChartDataSeriesActionPage(DvChartDesigner chartDesigner, Action action)
            : base(chartDesigner, "DataSeriesAction_Panel")
        {
            var editor = new ActionEditor(ServiceProvider, new DesignAction(Chart, action), false);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(editor);
            }
        }

        public override Guid UserContext => SmartPanelContexts.DvChartDataSeriesActionContext;
    }
}

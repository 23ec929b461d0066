/*
 * Shows an action editor for one action, given at construction and wrapped in a DesignAction built
 * with the chart. Unlike the series pages, it subscribes to no selection events.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Connections;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartDataSeriesActionPage : ChartPageBase
  {
    public ChartDataSeriesActionPage( DvChartDesigner designer, PageReportModel.Action action )
      : base(designer, "DataSeriesAction_Panel")
    {
      var actionEditor = new ActionEditor( this.ServiceProvider, new DesignAction( this.Chart, action ), false );
      using ( new SuspendLayoutTransaction( this ) )
      {
        // Clearing first leaves the action editor as the page's only control.
        this.Controls.Clear();
        this.Controls.Add( actionEditor );
      }
    }
    public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesActionContext;
  }
}

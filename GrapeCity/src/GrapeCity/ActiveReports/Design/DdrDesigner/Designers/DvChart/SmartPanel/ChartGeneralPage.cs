/*
 * Builds the general page of the chart smart panel. The page holds a heading label above an editor
 * for the chart report item's name, tooltip and dataset name. It is assembled once at
 * construction, and the page is cleared first so it holds only these two controls.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartGeneralPage : ChartPageBase
  {

    private ChildPanelHeadingLabel _headingLabel;
    private ReportItemNameTooltipDataSetNameEditor _generalInfoEditor;

    public ChartGeneralPage(DvChartDesigner designer)
      : base(designer, "General_Panel")
    {
      InitializeComponent();
    }

    void InitializeComponent()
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
      get
      {
        return SmartPanelContexts.DvChartGeneralContext;
      }
    }

  }
}

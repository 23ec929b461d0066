/*
 * Fills the page with a nested smart panel in document-view style. The panel's wizard group is
 * built from the chart designer by DvChartSmartPanelBuilder.BuildEncodingChildSmartPanel, and
 * UserContext reports the plot-encodings context.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartPlotEncodingsPage : ChartPageBase
  {
    public ChartPlotEncodingsPage(DvChartDesigner chart) :
      base(chart, false, nameof(Resources.DvChartSmartPanel.PlotEncodings_Panel))
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      _childPanel = new SmartPanelControl(ServiceProvider) { Dock = DockStyle.Fill };
      _childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildEncodingChildSmartPanel(ChartDesigner);
      _childPanel.Style = SmartPanelStyle.DocumentView;
      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        Controls.Add(_childPanel);
      }
    }

    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartPlotEncodingsContext; }
    }
  }
}

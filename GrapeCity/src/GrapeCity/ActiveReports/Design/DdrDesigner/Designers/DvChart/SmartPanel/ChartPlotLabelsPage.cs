/*
 * Provides the plot labels page, which has no editors of its own. It fills its area with a nested
 * SmartPanelControl whose pages come from DvChartSmartPanelBuilder.BuildPlotLabelsChildSmartPanel
 * for this chart designer, shown in document view style.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartPlotLabelsPage : ChartPageBase
  {
    private SmartPanelControl _childPanel;
    private Size _cachedSize = Size.Empty;

    public ChartPlotLabelsPage(DvChartDesigner chartDesigner)
      : base(chartDesigner, false, "PlotLabels_Panel")
    {
      InitializeComponent();
    }

    /// <summary>
    /// Hosts a nested smart panel built for the selected plot, so the label pages appear as child
    /// pages inside this one.
    /// </summary>
    private void InitializeComponent()
    {
      _childPanel = new SmartPanelControl(ServiceProvider) {
        Dock = System.Windows.Forms.DockStyle.Fill,
      };

      _childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildPlotLabelsChildSmartPanel(ChartDesigner);
      _childPanel.Style = SmartPanelStyle.DocumentView;
           
      using (new SuspendLayoutTransaction(this)) {
        Controls.Clear();
        Controls.Add(_childPanel);        
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotLabelsContext;    
  }
}

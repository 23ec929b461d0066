/*
 * Fills the home panel with a child smart panel that holds the chart appearance steps, and reports
 * the user context of whichever step that panel currently shows.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal class ChartAppearanceHomePage : ChartPageBase
  {
    private SmartPanelControl _childPanel;

    public ChartAppearanceHomePage(ChartDesigner chartDesigner)
 : base(chartDesigner, "Home_Panel")
    {
      InitializeComponent();
    }
    private void InitializeComponent()
    {
      this._childPanel = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl(ServiceProvider);
      using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(ChartDesigner);
        _childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        _childPanel.Style = SmartPanelStyle.DocumentView;
        Controls.Add(_childPanel);
      }
    }

    public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
  }
}

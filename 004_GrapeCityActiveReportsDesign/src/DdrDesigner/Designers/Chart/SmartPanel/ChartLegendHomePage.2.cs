/*
 * Builds a legend page that fills itself with one child smart panel built from the chart designer,
 * and reports the user context of that child's current step.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartLegendHomePage : ChartPageBase
    {
        public ChartLegendHomePage(ChartDesigner designer) : base(designer, "Home_Panel")
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _childPanel = new SmartPanelControl(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildLegendChildSmartPanel(ChartDesigner);
                _childPanel.Dock = DockStyle.Fill;
                _childPanel.Style = SmartPanelStyle.DocumentView;
                Controls.Add(_childPanel);
            }
        }

        public override Guid UserContext
        {
            get
            {
                // Depends on the constructor having created the child panel, and follows whichever
                // step page the child panel currently shows.
                return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
            }
        }
    }
}

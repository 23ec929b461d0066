/*
 * Hosts a smart panel built from the chart designer's legend settings, filling the whole page, and
 * reports the user context of that panel's current step.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
#nullable enable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartLegendHomePage : ChartPageBase
    {
        private SmartPanelControl _childPanel;

        public ChartLegendHomePage(ChartDesigner chartDesigner) : base(chartDesigner, "Home_Panel")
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

        /// <summary>
        /// Read from the child panel's current wizard step, so the value changes as that step
        /// changes.
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
    }
}

/*
 * Fills this chart page with a nested smart panel built from the chart designer's data wizard
 * group, then passes the page's active state and user context through to that wizard's current
 * step. Dispose releases the wizard group before the base page.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataHomePage : ChartPageBase
    {
        SmartPanelControl _childPanel;

        public ChartDataHomePage(ChartDesigner chartDesigner)
            : base(chartDesigner, "Home_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the page's controls inside a layout suspension, so the docked child panel becomes
        /// its only control.
        /// </summary>
        void InitializeComponent()
        {
            this._childPanel = new SmartPanelControl(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildDataChildSmartPanel(this.ChartDesigner);
                _childPanel.Dock = DockStyle.Fill;
                _childPanel.Style = SmartPanelStyle.DocumentView;
                this.Controls.Add(_childPanel);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Only the current step follows this page's activation; with no step, nothing is
            // forwarded.
            if (_childPanel.WizardGroup.CurrentStep != null)
            {
                _childPanel.WizardGroup.CurrentStep.IsActive = IsActive;
            }
        }

        public override Guid UserContext
        {
            get
            {
                var step = _childPanel.WizardGroup.CurrentStep;
                // Reports Guid.Empty when the wizard has no current step.
                return step != null ? step.Page.UserContext : Guid.Empty;
            }
        }
    }
}

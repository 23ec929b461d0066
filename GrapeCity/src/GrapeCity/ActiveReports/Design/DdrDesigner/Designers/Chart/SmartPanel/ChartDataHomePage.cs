/*
 * Hosts the data wizard built by ChartSmartPanelBuilder in a child panel that fills the page. The
 * page's active state is passed on to the wizard's current step, and the help context comes from
 * that step.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataHomePage : ChartPageBase
    {
        private SmartPanelControl _childPanel;

        public ChartDataHomePage(ChartDesigner designer) : base(designer, nameof(ChartHomeSmartPanel.Home_Panel))
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _childPanel = new SmartPanelControl(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildDataChildSmartPanel(ChartDesigner!);
                _childPanel.Dock = DockStyle.Fill;
                _childPanel.Style = Services.UI.DesignerActionUI.SmartPanelStyle.DocumentView;
                Controls.Add(_childPanel);
            }
        }

        /// <summary>
        /// Disposes the wizard group built in InitializeComponent before the base disposes the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(_childPanel.WizardGroup != null)
            {
                _childPanel.WizardGroup.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Keeps the current wizard step's IsActive equal to the page's, and skips this when the
        /// wizard has no current step.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (_childPanel.WizardGroup.CurrentStep != null)
            {
                _childPanel.WizardGroup.CurrentStep.IsActive = IsActive;
            }
        }

        /// <summary>
        /// Falls back to Guid.Empty when the wizard has no current step.
        /// </summary>
        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep?.Page.UserContext ?? Guid.Empty;
    }
}

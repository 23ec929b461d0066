/*
 * Hosts one child smart panel that fills the page and shows the legend wizard group built by
 * ChartSmartPanelBuilder. The page reports the UserContext of that group's current step page, so
 * its context follows whichever legend page is showing.
 */
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// The Home page user control displayed on legend's Smart Panel.
    /// </summary>
    internal class ChartLegendHomePage : ChartPageBase
    {
        /// <summary>
        /// Owns the legend wizard group. UserContext reads through it, so it must be built before
        /// that property is used.
        /// </summary>
        private SmartPanelControl _childPanel;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="designer">The associated chart designer.</param>
        public ChartLegendHomePage(ChartDesigner designer)
            : base(designer, "Home_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes controls.
        /// </summary>
        private void InitializeComponent()
        {
            _childPanel = new SmartPanelControl(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _childPanel.WizardGroup = ChartSmartPanelBuilder.BuildLegendChildSmartPanel(ChartDesigner);
                _childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                _childPanel.Style = SmartPanelStyle.DocumentView;
                Controls.Add(_childPanel);
            }
        }


        // ----------
        // PROPERTIES
        // ----------

        public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
    }
}

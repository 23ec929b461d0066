/*
 * Shows the chart's appearance settings as a nested smart panel: ChartSmartPanelBuilder supplies
 * its wizard group, and the panel fills this page in document-view style.
 */
using GrapeCity.ActiveReports.Design.Controls;
using System.Windows.Forms;
using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartAppearanceHomePage : ChartPageBase
    {
        public ChartAppearanceHomePage(ChartDesigner designer) : base(designer, "Home_Panel")
        {
            InitializeComponent();
        }


        private void InitializeComponent()
        {
            this._childPanel = new DesignerActionUI.SmartPanelControl(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._childPanel.WizardGroup = ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(this.ChartDesigner);

                this._childPanel.Dock = DockStyle.Fill;
                this._childPanel.Style = DesignerActionUI.SmartPanelStyle.DocumentView;

                this.Controls.Add(this._childPanel);
            }
        }

        public override System.Guid UserContext
        {
            get
            {
                // Takes the context from the nested wizard's current step, so the value follows
                // whichever child page is showing.
                return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
            }
        }
    }
}

/*
 * Embeds one axis's settings as a child smart panel, picking the X-axis or Y-axis wizard group
 * from ChartSmartPanelBuilder by the axis given to the constructor.
 */
using GrapeCity.ActiveReports.Design.Controls;
using System.Windows.Forms;
using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartAxisHomePage : ChartPageBase
    {
        public ChartAxisHomePage(ChartDesigner designer, TargetAxis axis) : base(designer, "Home_Panel")
        {
            // Must be set before InitializeComponent, which reads it to choose the builder.
            _axis = axis;
            InitializeComponent();
        }


        private void InitializeComponent()
        {
            this._childPanel = new DesignerActionUI.SmartPanelControl(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                if(_axis == TargetAxis.X)
                {
                    this._childPanel.WizardGroup = ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this.ChartDesigner);
                }
                else
                {
                    this._childPanel.WizardGroup = ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this.ChartDesigner);
                }

                this._childPanel.Dock = DockStyle.Fill;
                this._childPanel.Style = DesignerActionUI.SmartPanelStyle.DocumentView;

                this.Controls.Add(this._childPanel);
            }
        }

        public override System.Guid UserContext
        {
            get
            {
                // Reflects the current step of the chosen axis wizard.
                return _childPanel.WizardGroup.CurrentStep.Page.UserContext;
            }
        }
    }
}

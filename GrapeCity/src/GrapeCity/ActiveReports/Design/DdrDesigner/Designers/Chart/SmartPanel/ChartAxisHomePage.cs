/*
 * Hosts a nested smart panel for one axis. The constructor stores the axis first, and the child
 * wizard group is then built for X or Y from it.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAxisHomePage : ChartPageBase
	{
		private SmartPanelControl _childPanel;
		private TargetAxis _axis;

		public ChartAxisHomePage(ChartDesigner designer, TargetAxis axis)
			: base(designer, "Home_Panel")
		{
			// _axis must be set before InitializeComponent, which reads it to choose the builder.
			this._axis = axis;
			this.InitializeComponent();
		}

		/// <summary>
		/// Any value other than TargetAxis.X gets the Y axis child panel.
		/// </summary>
		private void InitializeComponent()
		{
			this._childPanel = new SmartPanelControl(this.ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				if (_axis == TargetAxis.X)
					this._childPanel.WizardGroup = ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this.ChartDesigner);
				else
					this._childPanel.WizardGroup = ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this.ChartDesigner);

				this._childPanel.Dock = DockStyle.Fill;
				this._childPanel.Style = SmartPanelStyle.DocumentView;
				this.Controls.Add(this._childPanel);
			}
		}

		/// <summary>
		/// The reported context is delegated to the page shown in the child panel's current step.
		/// </summary>
		public override Guid UserContext => this._childPanel.WizardGroup.CurrentStep.Page.UserContext;
	}
}

/*
 * Hosts a nested smart panel for chart axes. The page fills itself with a child panel that shows
 * the axes wizard group built by ChartSmartPanelBuilder.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAxesHomePage : ChartPageBase
	{
		private SmartPanelControl _childPanel;

		public ChartAxesHomePage(ChartDesigner designer)
			: base(designer, "Home_Panel")
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Controls.Clear runs before the child panel is added, so the docked panel is the page's
		/// only control and fills it.
		/// </summary>
		private void InitializeComponent()
		{
			this._childPanel = new SmartPanelControl(this.ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this._childPanel.WizardGroup = ChartSmartPanelBuilder.BuildAxesChildSmartPanel(this.ChartDesigner);
				this._childPanel.Dock = DockStyle.Fill;
				this._childPanel.Style = SmartPanelStyle.DocumentView;
				this.Controls.Add(this._childPanel);
			}
		}

		/// <summary>
		/// Help context follows whichever step of the child panel is current, not this page.
		/// </summary>
		public override Guid UserContext => this._childPanel.WizardGroup.CurrentStep.Page.UserContext;
	}
}

/*
 * Hosts the chart's data child wizard in a docked smart panel, and passes its user context and
 * active state to the wizard's current step.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;

internal class ChartDataHomePage : ChartPageBase
{
	public override Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;

	public ChartDataHomePage(ChartDesigner designer)
		: base(designer, "Home_Panel")
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		_childPanel = new SmartPanelControl(ServiceProvider);
		using (new SuspendLayoutTransaction(this))
		{
			base.Controls.Clear();
			_childPanel.WizardGroup = ChartSmartPanelBuilder.BuildDataChildSmartPanel(base.ChartDesigner);
			_childPanel.Dock = DockStyle.Fill;
			_childPanel.Style = SmartPanelStyle.DocumentView;
			base.Controls.Add(_childPanel);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (_childPanel.WizardGroup != null)
		{
			// Disposes the wizard group built in InitializeComponent before the base cleanup.
			_childPanel.WizardGroup.Dispose();
		}
		base.Dispose(disposing);
	}

	protected override void OnIsActiveChanged()
	{
		base.OnIsActiveChanged();
		if (_childPanel.WizardGroup.CurrentStep != null)
		{
			// Only the current step takes on the page's active state.
			_childPanel.WizardGroup.CurrentStep.IsActive = IsActive;
		}
	}
}

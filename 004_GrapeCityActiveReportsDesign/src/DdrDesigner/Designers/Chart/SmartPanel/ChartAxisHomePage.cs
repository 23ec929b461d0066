/*
 * Two chart smart-panel pages, each filling itself with a child SmartPanelControl built by
 * ChartSmartPanelBuilder: one for all axes, one for a single axis. Each reports the user context
 * of its child group's current step page.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartAxesHomePage : ChartPageBase
	{
		private SmartPanelControl _childPanel;

		public ChartAxesHomePage(ChartDesigner chartDesigner) : base(chartDesigner, "Home_Panel")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_childPanel.WizardGroup = ChartSmartPanelBuilder.BuildAxesChildSmartPanel(ChartDesigner);

				_childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
				_childPanel.Style = SmartPanelStyle.DocumentView;

				Controls.Add(_childPanel);
			}
		}

		public override System.Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
	}

	internal class ChartAxisHomePage : ChartPageBase
	{
		private SmartPanelControl _childPanel;
		private TargetAxis _axis;

		public ChartAxisHomePage(ChartDesigner chartDesigner, TargetAxis axis) : base(chartDesigner, "Home_Panel")
		{
			// Must be set before InitializeComponent, which reads it to pick the builder; any
			// value other than XAxis gets the Y-axis panel.
			_axis = axis;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				if (_axis == TargetAxis.XAxis)
				{
					_childPanel.WizardGroup = ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(ChartDesigner);
				}
				else 
				{ 
					_childPanel.WizardGroup = ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(ChartDesigner); 
				}

				_childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
				_childPanel.Style = SmartPanelStyle.DocumentView;

				Controls.Add(_childPanel);
			}
		}

		public override System.Guid UserContext => _childPanel.WizardGroup.CurrentStep.Page.UserContext;
	}
}

/*
 * Builds a detail-groups page whose only control is a child smart panel filling it, and reports
 * the user context of whichever step that panel currently shows.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableDetailGroupsPage : TableGroupsPageBase
	{
		public TableDetailGroupsPage(TableDesigner tableDesigner) : base(tableDesigner, true)
		{
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				// Clearing first leaves the child panel as the page's only control.
				Controls.Clear();
				
				_childPanel.WizardGroup = TableSmartPanelBuilder.BuildDetailGroupChildSmartPanel(TableDesigner, this);
				_childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
				_childPanel.Style = SmartPanelStyle.DocumentView;
				
				Controls.Add(_childPanel);
			}
		}

		public override Guid UserContext
		{
			// The result follows the child panel's current step, so it changes as the user moves
			// between steps.
			get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
		}
	}
}

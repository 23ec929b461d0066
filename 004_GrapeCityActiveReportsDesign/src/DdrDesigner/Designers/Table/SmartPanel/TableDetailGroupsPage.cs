/*
 * Fills a table's detail-groups smart panel page with a single child smart panel whose wizard
 * group comes from TableSmartPanelBuilder. The page's user context is read through from the child
 * panel's current step.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Forms.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableDetailGroupsPage : TableGroupsPageBase
	{
		private SmartPanelControl _childPanel;

		public TableDetailGroupsPage(TableDesigner tableDesigner)
			: base(tableDesigner, true)
		{
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			_childPanel = new SmartPanelControl(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				// Removes any existing controls so the child panel is the only control on the
				// page.
				Controls.Clear();

				this._childPanel.WizardGroup = TableSmartPanelBuilder.BuildDetailGroupChildSmartPanel(this.TableDesigner, this);

				_childPanel.Dock = DockStyle.Fill;
				_childPanel.Style = SmartPanelStyle.DocumentView;

				Controls.Add(_childPanel);
			}
		}

		#region Persist UC State

		public override Guid UserContext
		{
			get
			{
				// Relies on InitializeComponents having set the wizard group, and follows
				// whichever step is current when read.
				return this._childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}
		#endregion
	}
}

/*
 * Shows the table's detail-group wizard inside the groups page. The constructor clears whatever
 * controls the base added and puts in one docked smart panel, whose wizard group comes from the
 * table smart panel builder. UserContext forwards to the page of the current wizard step, so the
 * context follows the user's navigation.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerActions;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal class TableDetailGroupsPage : TableGroupsPageBase
	{
		private SmartPanelControl _childPanel;

		public TableDetailGroupsPage( TableDesigner table ) : base( table, true )
		{
			InitializeComponents();
		}

		private void InitializeComponents()
		{
			_childPanel = new SmartPanelControl( ServiceProvider );
			using( new Controls.SuspendLayoutTransaction( this ) )
			{
				Controls.Clear();
				_childPanel.WizardGroup = TableSmartPanelBuilder.BuildDetailGroupChildSmartPanel( TableDesigner, this );
				_childPanel.Dock = DockStyle.Fill;
				_childPanel.Style = SmartPanelStyle.DocumentView;
				Controls.Add( _childPanel );
			}
		}

		public override Guid UserContext
		{
			get { return _childPanel.WizardGroup.CurrentStep.Page.UserContext; }
		}
	}
}

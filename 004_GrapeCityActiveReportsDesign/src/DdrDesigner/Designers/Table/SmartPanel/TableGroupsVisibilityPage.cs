/*
 * Edits visibility for the groups of an owner group page. In detail grouping the editor is bound
 * once to Table.Details.Visibility and ignores selection changes. Otherwise it starts on a new
 * empty Visibility and is rebound on each SelectedTableGroupChanged to the selected group's
 * Visibility, or reset and disabled when no group is selected.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ReportTask = GrapeCity.ActiveReports.PageReportModel.Task;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// Page <see cref="DesignerActionPage"/> that allows to edit visibility of table groups in <see cref="TableGroupsSmartPanel"/>.
	/// </summary>
	internal partial class TableGroupsVisibilityPage : TablePageBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableGroupsVisibilityPage"/> class. 
		/// </summary>
		public TableGroupsVisibilityPage(TableDesigner tableDesigner, TableGroupsPageBase owner)
			: base(tableDesigner, "GroupVisibility_Panel", true)
		{
			// The owner is needed by InitializeComponent to choose the visibility source and
			// subscribe to its event.
			_owner = owner;
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			// 
			// _headingLabel
			// 
			_headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);			

			//
			// _visibilityEditor
			//
			if(_owner.IsDetailGrouping)
				_visibilityEditor = new VisibilityEditor(this.ServiceProvider, new VisibilityWrapper(this.Table.Details.Visibility, this.Table));
			else
				_visibilityEditor = new VisibilityEditor(this.ServiceProvider, new VisibilityWrapper(new GrapeCity.ActiveReports.PageReportModel.Visibility(), this.Table));

			// 
			// StaticRow
			// 
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.Visibility;
				this.Controls.Add(_headingLabel);
				this.Controls.Add(_visibilityEditor);
				_owner.SelectedTableGroupChanged += new System.EventHandler(OnSelectedTableGroupChanged);

			}
		
		}
		private void OnSelectedTableGroupChanged(object sender, EventArgs e)
		{
			// Detail grouping keeps the editor on Table.Details.Visibility, so group selection
			// does not rebind it.
			if (_owner.IsDetailGrouping == true)
			{
				return;
			}

			_activeTableGroup = _owner.SelectedTableGroup;

			bool enabled = (_activeTableGroup != null);
			if (enabled)
			{
				_visibilityEditor.ResetComponent(new VisibilityWrapper(_activeTableGroup.Visibility, this.Table));
			}
			else
			{
				_visibilityEditor.ResetComponent(new VisibilityWrapper());
			}
			// Enabled is set after the reset, so a disabled editor is left showing an empty
			// wrapper.
			_visibilityEditor.Enabled = enabled;
		}

		public override Guid UserContext
		{
			get 
			{ 
				// The help context follows the owner's page type, detail grouping or table groups.
				if(_owner is TableDetailGroupsPage)
					return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableDetailGroupingSPVisibilityContext;
				else
					return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableGroupsSPVisibilityContext;
				
			}
		}
	}
}

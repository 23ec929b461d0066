/*
 * Shows the data output editor for the table group selected in the owner page. When the owner
 * edits detail grouping, the editor starts bound to a wrapper around the table's detail grouping;
 * otherwise it starts with an empty GroupingWrapper. Each SelectedTableGroupChanged event from the
 * owner rebinds the editor to the newly selected group.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal partial class TableGroupsDataOutputPage : TablePageBase
	{
		public override Guid UserContext
		{
			get
			{
				if (this._owner is TableDetailGroupsPage)
				{
					return SmartPanelContexts.TableDetailGroupingSPDataOutputContext;
				}
				return SmartPanelContexts.TableGroupsSPDataOutputContext;
			}
		}

		public TableGroupsDataOutputPage(TableDesigner table, TableGroupsPageBase owner)
			: base(table, "GroupDataOutput_Panel", true)
		{
			_owner = owner;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			if (_owner.IsDetailGrouping)
			{
				_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper(Table.Details.Grouping, Table));
			}
			else
			{
				_dataOutputEditor = new GroupingDataOutputEditor(ServiceProvider, new GroupingWrapper());
			}
			using (new SuspendLayoutTransaction(this, performLayoutAfterResuming: true))
			{
				base.Controls.Clear();
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = ChartDataSmartPanel.DataOutput;
				base.Controls.Add(_headingLabel);
				base.Controls.Add(_dataOutputEditor);
				_owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
			}
		}

		private void OnSelectedTableGroupChanged(object sender, EventArgs e)
		{
			_activeTableGroup = _owner.SelectedTableGroup;
			bool enabled = _activeTableGroup != null;
			_dataOutputEditor.Enabled = enabled;
			// With no group selected, the editor is disabled and bound to a fresh empty
			// GroupingWrapper, so it no longer shows the previous group's values.
			if (!enabled)
			{
				_dataOutputEditor.RebindComponent(new GroupingWrapper());
			}
			else
			{
				_dataOutputEditor.RebindComponent(_activeTableGroup.Grouping);
			}
		}
	}
}

/*
 * Edits the sort expressions of the group selected on an owner group page. The editor starts bound
 * to an empty SortByCollection. Each SelectedTableGroupChanged from the owner rebinds it to the
 * selected group's Sorting, or to an empty collection with the editor disabled when no group is
 * selected. All providers use the table type's TableGroups property descriptor.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ComponentModel = System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// The Sorting Page on the Table Group Smart Panel
	/// </summary>
	internal partial class TableGroupsSortingPage : TablePageBase
	{
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the TableGroupsSortingPage class for the given table and the table groups.
		/// </summary>
		public TableGroupsSortingPage(TableDesigner tableDesigner, TableGroupsPageBase owner)
			: base(tableDesigner, "GroupSorting_Panel", false)
		{
			// The owner must be set before InitializeComponent, which subscribes to its
			// SelectedTableGroupChanged event.
			_owner = owner;
			InitializeComponent();
		}
		#endregion

		#region Method Definitions
		private void InitializeComponent()
		{

			//
			// _headingLabel
			//
			ChildPanelHeadingLabel childPanelHeadingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
			childPanelHeadingLabel.TabIndex = 0;
			childPanelHeadingLabel.Text = CommonSmartPanel.Sorting;
			childPanelHeadingLabel.Margin = new Padding(0, 0, 0, 6);
			_headingLabel = childPanelHeadingLabel;
			//
			// _sortingEditor
			//
			SortingEditor sortingEditor = new SortingEditor(this.ServiceProvider, new SortingPropertyProvider { Sorting = new SortByCollection(), PropertyDescriptor = TypeDescriptor.GetProperties(this.Table.GetType())["TableGroups"] });
			sortingEditor.Margin = System.Windows.Forms.Padding.Empty;
			_sortingEditor = sortingEditor;
			//
			// TableGroupsSortingPage
			//
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(Stack(_headingLabel, _sortingEditor));
				this.AutoScroll = true;
			}

			_owner.SelectedTableGroupChanged += new System.EventHandler(OnSelectedTableGroupChanged);
		}

		/// <summary>
		/// The editor is bound to the live Sorting of the selected group with the table as owner,
		/// so edits apply to that group. Without a group, a new empty collection keeps edits away
		/// from any group.
		/// </summary>
		private void OnSelectedTableGroupChanged(object sender, EventArgs e)
		{
			_activeTableGroup = _owner.SelectedTableGroup;

			bool enabled = (_activeTableGroup != null);
			_sortingEditor.Enabled = enabled;

			if (enabled)
			{
				_sortingEditor.SetSortingPropertyProvider(new SortingPropertyProvider { Owner = Table, Sorting = _activeTableGroup.Sorting, PropertyDescriptor = TypeDescriptor.GetProperties(this.Table.GetType())["TableGroups"] });				
			}
			else
			{
				_sortingEditor.SetSortingPropertyProvider(new SortingPropertyProvider { Sorting = new SortByCollection(), PropertyDescriptor = TypeDescriptor.GetProperties(this.Table.GetType())["TableGroups"] });
			}
		}
		#endregion

		#region Properties
		public override Guid UserContext
		{
			get
			{
				return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableGroupsSPSortingContext;
			}
		}
		
	
		#endregion
	}
}

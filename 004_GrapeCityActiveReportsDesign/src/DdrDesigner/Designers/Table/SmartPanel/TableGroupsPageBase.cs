/*
 * Base for the table group pages: it raises SelectedTableGroupChanged, which the sorting and
 * visibility pages subscribe to. It reaches the selection only when the page itself is a
 * TableGroupsListPage; on any other page the selection lookups return null or 0 and names count as
 * unique.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	/// <summary>
	/// Base class for the table group pages on the Table Smart Panel.
	/// </summary>
	internal class TableGroupsPageBase : TablePageBase
	{
		#region events 
		public event EventHandler SelectedTableGroupChanged;
		#endregion

		#region Constructors
		public TableGroupsPageBase(TableDesigner tableDesigner, bool addHorizontalResizeToPanel = true)
			: base(tableDesigner, "Groups_Panel", addHorizontalResizeToPanel)
		{
		}
		#endregion

		#region methods
		public Container GetComponentsToDispose()
		{
			return ComponentsToDispose;
		}

		public bool IsUniqueName(string groupName)
		{
			// Without a list page there is nothing to compare against, so every name is accepted.
			return (this.GetTableGroupListControl() == null || this.GetTableGroupListControl().CheckForUniqueTableGroupName(groupName));
		}

        public void UpdateTableGroupName()
		{
			if (this.GetTableGroupListControl() != null)
			{
			this.GetTableGroupListControl().RefreshTableGroupName();
		}
		}

        protected virtual void OnSelectedTableGroupChanged()
        {
            if (SelectedTableGroupChanged != null)
			{
                SelectedTableGroupChanged(this, EventArgs.Empty);
			}
		}
		#endregion
		#region read-only Properties

		public bool IsDetailGrouping
		{
			get
			{
				// True only for a TableDetailGroupsPage whose table has Details.
				return (this is TableDetailGroupsPage) && Table.Details != null;
			}
		}

		/// <summary>
		/// The selected table group.  
		/// </summary>
		/// <returns>Returns null if either no table group is currently selected, or there are no table groups for the selected table.</returns>
		public DesignTableGroup SelectedTableGroup
		{
			get
			{
				if(GetTableGroupListControl()!=null)
				{
					return GetTableGroupListControl().TableGroup;
				}
				else
				{
					return null;
				}
			}
		}
        public int SelectedTableGroupIndex
        {
            get
            {
                if (GetTableGroupListControl() != null)
                {
                    return GetTableGroupListControl().TableGroupIndex;
                }
                else
                {
                    // 0, not -1, is returned when this page has no group list.
                    return 0;
                }
            }
        }
        #endregion
		

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged();
			// Detail grouping edits the table details rather than a selected group, so activation
			// raises no selection event.
			if(IsDetailGrouping == true) 
			{
				return;
			}
			if(IsActive==true)
			{
				// Activating the page raises the event again so subscribed pages reload the
				// current group.
				OnSelectedTableGroupChanged();
			}
		}

		
		/// <summary>
		/// Returns this page as a TableGroupsListPage, or null.
		/// </summary>
		public TableGroupsListPage GetTableGroupListControl()
		{
			TableGroupsListPage root = null;
			if (this is TableGroupsListPage)
			{
				root = (TableGroupsListPage)this;
			}
			return root;
		}
	}
}

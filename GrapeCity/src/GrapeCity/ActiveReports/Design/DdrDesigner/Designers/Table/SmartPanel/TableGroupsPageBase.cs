using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Provides the base for the dataregion smart tag pages
    /// </summary>
    internal class TableGroupsPageBase : TablePageBase
    {
        /// <summary>
        /// Constructs the page for the specified designer
        /// </summary>
        /// <param name="designer">The designer</param>
        public TableGroupsPageBase(TableDesigner designer, bool registerLayoutManager = true)
            : base(designer, "Groups_Panel", registerLayoutManager)
        {
        }

        /// <summary>
        /// Occurs when the selected group changes
        /// </summary>
        public event EventHandler SelectedTableGroupChanged;

        /// <summary>
        /// Returns ContainerToDispose
        /// </summary>
        public Container GetComponentsToDispose()
        {
            return ComponentsToDispose;
        }


        /// <summary>
        /// Checks that the table group name is unique
        /// </summary>
        /// <param name="value">The value to check</param>
        /// <returns>True if the specified value is valid</returns>
        public bool IsUniqueName(string value)
        {
            // Pages other than the list page always accept any name.
            return GetTableGroupListControl() == null || GetTableGroupListControl().CheckForUniqueTableGroupName(value);
        }

        /// <summary>
        /// Updates the text of the list item that corresponds to the group
        /// </summary>
        public void UpdateTableGroupName()
        {
            if (GetTableGroupListControl() != null)
            {
                GetTableGroupListControl().RefreshTableGroupName();
            }
        }

        /// <summary>
        /// Called when the SelectedItem value changes
        /// </summary>
        protected virtual void OnSelectedTableGroupChanged()
        {
            if (SelectedTableGroupChanged != null)
            {
                SelectedTableGroupChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a value indicating if the table is detail grouping.
        /// </summary>
        public bool IsDetailGrouping => this is TableDetailGroupsPage && Table.Details != null;

        /// <summary>
        /// Gets the active group.
        /// </summary>
        public DesignTableGroup SelectedTableGroup
        {
            get
            {
                if (GetTableGroupListControl() != null)
                {
                    return GetTableGroupListControl().TableGroup;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the active group index.
        /// </summary>
        public int SelectedTableGroupIndex
        {
            get
            {
                if (GetTableGroupListControl() != null)
                {
                    return GetTableGroupListControl().TableGroupIndex;
                }

                // Without the list page this returns 0, not -1.
                return 0;
            }
        }

        /// <summary>
        /// Called when the IsActive value changes
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Detail-grouping pages do not raise selection changes when activated; their child
            // pages edit the details directly.
            if (IsDetailGrouping)
            {
                return;
            }

            if (IsActive)
            {
                // Re-raised on activation so child pages load the current group's sorting and
                // visibility.
                OnSelectedTableGroupChanged();
            }
        }

        /// <summary>
        /// Returns shared instance of TableGroupsListPage
        /// </summary>
        public TableGroupsListPage GetTableGroupListControl()
        {
            TableGroupsListPage result = null;
            // The list page is the only provider of group selection; every other page gets null.
            if (this is TableGroupsListPage)
            {
                result = (TableGroupsListPage)this;
            }

            return result;
        }
    }
}

using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal class BandedListGroupsPageBase : BandedListPageBase
    {
        public BandedListGroupsPageBase(BandedListDesigner designer) : base(designer, "Groups_Panel")
        {
        }

        /// <summary>
        /// Raised when the selected banded list group is changed.
        /// </summary>
        public event EventHandler? SelectedBandedListGroupChanged;

        /// <inheritdoc />
        public Container GetComponentsToDispose() => ComponentsToDispose;

        /// <inheritdoc />
        public bool IsUniqueName(string name) => GetBandedListGroupListControl() == default || GetBandedListGroupListControl().CheckForUniqueGroupName(name);

        /// <inheritdoc />
        public void UpdateGroupName()
        {
            if (GetBandedListGroupListControl() != default)
                GetBandedListGroupListControl().RefreshGroupName();
        }

        protected virtual void OnSelectedBandedListGroupChanged()
        {
            SelectedBandedListGroupChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the selected banded list group.
        /// </summary>
        /// <value>The selected banded list group in the smart panel.</value>
        public DesignBandedListGroup? SelectedBandedListGroup
        {
            get
            {
                if (GetBandedListGroupListControl() != default)
                    return GetBandedListGroupListControl().BandedListGroup;
                return default;
            }
        }

        /// <summary>
        /// Gets the index of the selected banded list group.
        /// </summary>
        /// <value>The index of the selected banded list group.</value>
        public int SelectedBandedListGroupIndex
        {
            get
            {
                // Without a list control the index falls back to 0, which a caller cannot tell
                // apart from the first group.
                if (GetBandedListGroupListControl() != default)
                    return GetBandedListGroupListControl().GroupIndex;
                return default;
            }
        }

        protected override void OnIsActiveChanged()
        {
            // The base handler runs first, so IsActive already holds the new state when it is read
            // below.
            base.OnIsActiveChanged();

            // Only activation raises the event, so a page that becomes visible re-announces its
            // current group; deactivation stays silent.
            if (IsActive)
                OnSelectedBandedListGroupChanged();
        }

        /// <summary>
        /// Searches for the banded list group list control.
        /// It should be the BandedListGroupsListPage instance, but could be changed to any other type in future releases.
        /// </summary>
        /// <returns>The control</returns>
        public BandedListGroupsListPage? GetBandedListGroupListControl()
        {
            BandedListGroupsListPage? result = default;

            // The list control is this page itself when it is a BandedListGroupsListPage; any
            // other page type gets null, so every caller must handle the missing control.
            if (this is BandedListGroupsListPage)
                result = (BandedListGroupsListPage)this;
            return result;
        }
    }
}

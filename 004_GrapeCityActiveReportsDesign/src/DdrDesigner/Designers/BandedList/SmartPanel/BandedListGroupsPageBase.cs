/*
 * Provides the shared behaviour of the banded list smart panel's groups pages. Every group query
 * and update is forwarded to the page itself when it is a BandedListGroupsListPage, and falls back
 * to a default otherwise. Whenever the page becomes active, it raises
 * SelectedBandedListGroupChanged.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal class BandedListGroupsPageBase : BandedListPageBase
    {
        public BandedListGroupsPageBase(BandedListDesigner bandedListDesigner) : base(bandedListDesigner, "Groups_Panel")
        {
        }
        public event EventHandler SelectedBandedListGroupChanged;
        public Container GetComponentsToDispose() => ComponentsToDispose;
        /// <summary>
        /// Without a list page, any name counts as unique, so a base instance never rejects a name.
        /// </summary>
        public bool IsUniqueName(string name) => GetBandedListGroupListControl() == null || GetBandedListGroupListControl().CheckForUniqueGroupName(name);
        public void UpdateGroupName()
        {
            if (GetBandedListGroupListControl() != null)
            {
                GetBandedListGroupListControl().RefreshGroupName();
            }
        }
        protected virtual void OnSelectedBandedListGroupChanged()
        {
            SelectedBandedListGroupChanged?.Invoke(this, EventArgs.Empty);
        }

        public DesignBandedListGroup SelectedBandedListGroup => GetBandedListGroupListControl() != null ? GetBandedListGroupListControl().BandedListGroup : null;

        /// <summary>
        /// Falls back to 0 when this is not a list page, which cannot be told apart from a real
        /// index of 0.
        /// </summary>
        public int SelectedBandedListGroupIndex => GetBandedListGroupListControl() != null ? GetBandedListGroupListControl().GroupIndex : 0;

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // The event is raised only on activation, so listeners resync each time the page is
            // shown; deactivation raises nothing.
            if (IsActive)
            {
                OnSelectedBandedListGroupChanged();
            }
        }

        /// <summary>
        /// Tests this object's own type rather than looking anything up: it returns this page cast
        /// down, or null for any other subclass.
        /// </summary>
        public BandedListGroupsListPage GetBandedListGroupListControl()
        {
            BandedListGroupsListPage ReportItemSelectionPage = null;
            if (this is BandedListGroupsListPage)
            {
                ReportItemSelectionPage = (BandedListGroupsListPage)this;
            }
            return ReportItemSelectionPage;
        }

    }
}

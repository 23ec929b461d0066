/*
 * Shows and edits the filters of whichever banded list group is selected in the owning groups
 * page. The page starts with an empty filter list and subscribes to the owner's selection event.
 * On each change it builds a new provider over the selected group's own Filters list. The
 * provider's update action refreshes the custom report item. Dispose removes the subscription.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ActiveReports.PageReportModel;
    using ActiveReports.Design.Win.Internal;

    internal sealed class BandedListGroupsFiltersPage : FiltersPageBase
    {
        private DesignBandedListGroup _activeGroup;

        private readonly BandedListGroupsPageBase _owner;
        private readonly BandedListDesigner _bandedListDesigner;

        /// <summary>
        /// Until the owner first raises its selection event, the page edits an unattached empty
        /// list.
        /// </summary>
        public BandedListGroupsFiltersPage(BandedListDesigner designer, BandedListGroupsPageBase owner)
            : base(designer.Component.Site,
                new FiltersPropertyProvider { Owner = designer.Component, Filters = new List<Filter>() })
        {
            _bandedListDesigner = designer;
            _owner = owner;
            _owner.SelectedBandedListGroupChanged += OnSelectedGroupChanged;
        }

        private void OnSelectedGroupChanged(object sender, EventArgs e)
        {
            _activeGroup = _owner.SelectedBandedListGroup;

            var groupIsSelected = _activeGroup != null;
            _bandedListDesigner.BandedListComponent.Site = _bandedListDesigner.Component.Site;
            // With no group selected the provider gets a new empty list, so edits made then are
            // not kept in any group.
            var provider = new FiltersPropertyProvider
            {
                Owner = _bandedListDesigner.Component,
                Filters = groupIsSelected
                    ? _activeGroup.Group.Filters
                    : new List<Filter>()
            };
            // TypeDescriptor's indexer returns null if the component type has no CustomData
            // property.
            provider.PropertyDescriptor = TypeDescriptor.GetProperties(_bandedListDesigner.Component.GetType())["CustomData"];
            provider.UpdateAction = () => _bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
            SetFiltersPropertyProvider(provider);
            _bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the owner from holding this page and calling into it after
                // disposal.
                _owner.SelectedBandedListGroupChanged -= OnSelectedGroupChanged;
            }
            base.Dispose(disposing);
        }

        public override Guid UserContext => ChartUserContexts.BandedListGroupsSPFiltersContext;
    }
}

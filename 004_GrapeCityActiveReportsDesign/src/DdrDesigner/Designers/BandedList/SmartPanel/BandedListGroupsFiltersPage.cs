/*
 * Shows and edits the filters of whichever banded list group is selected on a companion groups
 * page. The page starts with an empty filter list. Each time the groups page's selection changes,
 * it builds a new provider bound to that group's Filters collection, installs it, and refreshes
 * the custom report item. Disposal removes the event subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Native;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Controls;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
    internal sealed partial class BandedListGroupsFiltersPage : FiltersPageBase
    {
        /// <summary>
        /// The base page gets a detached, empty filter list, so nothing is editable until a
        /// selection change supplies a real group.
        /// </summary>
        public BandedListGroupsFiltersPage(BandedListDesigner designer, BandedListGroupsPageBase groupsPage) :
            base(designer.Component.Site,
                new FiltersPropertyProvider
                {
                    Owner = designer.Component,
                    Filters = new List<Filter>()
                })
        {
            _bandedListDesigner = designer;
            _owner = groupsPage;
            // This handler is removed in Dispose.
            _owner.SelectedBandedListGroupChanged += OnSelectedGroupChanged;
        }
        private void OnSelectedGroupChanged(object? sender, EventArgs e)
        {
            _activeGroup = _owner.SelectedBandedListGroup;
            // A null group falls back to a fresh empty list, so edits then reach no group.
            var hasGroup = _activeGroup != null;
            _bandedListDesigner.BandedListComponent.Site = _bandedListDesigner.Component.Site;
            // The provider exposes the component's CustomData property and refreshes the custom
            // report item after each filter edit.
            FiltersPropertyProvider
                provider =
                    new FiltersPropertyProvider
                    {
                        Owner = _bandedListDesigner.Component,
                        Filters = hasGroup ? _activeGroup.Group.Filters : new List<Filter>(),
                        PropertyDescriptor = TypeDescriptor.GetProperties(_bandedListDesigner.Component.GetType())["CustomData"],
                        UpdateAction =  () =>
                        {
                            _bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
                        }
                    };
            SetFiltersPropertyProvider(provider);
            // This refreshes at once so the designer reflects the newly selected group even before
            // any edit.
            _bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching stops the groups page from calling into a disposed page.
                _owner.SelectedBandedListGroupChanged -= OnSelectedGroupChanged;
            }
            base.Dispose(disposing);
        }
        public override Guid UserContext { get => SmartPanelContexts.BandedListGroupsSPFiltersContext; }
        private void UpdateCustomReportItem()
        {
            _bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
        }
    }
}

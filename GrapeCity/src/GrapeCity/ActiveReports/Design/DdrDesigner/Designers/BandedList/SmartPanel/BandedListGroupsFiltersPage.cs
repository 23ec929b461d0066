/*
 * Shows and edits the filters of the banded-list group that the owner page has selected,
 * rebuilding the filters provider whenever that selection changes. The constructor starts with an
 * empty filter list and subscribes to the owner's selection event, and Dispose removes that
 * subscription. A selection change fetches the group, swaps in a provider bound to it and
 * refreshes the custom report item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal sealed class BandedListGroupsFiltersPage : FiltersPageBase
	{
		private DesignBandedListGroup _activeGroup;
		private readonly BandedListGroupsPageBase _owner;
		private readonly BandedListDesigner _bandedListDesigner;

		public BandedListGroupsFiltersPage(BandedListDesigner bandedListDesigner, BandedListGroupsPageBase owner) : base(bandedListDesigner.Component.Site, new FiltersPropertyProvider { Owner = bandedListDesigner.Component, Filters = new List<Filter>() })
		{
			_bandedListDesigner = bandedListDesigner;
			_owner = owner;
			_owner.SelectedBandedListGroupChanged += OnSelectedGroupChanged;
		}

		private void OnSelectedGroupChanged(object sender, EventArgs e)
		{
			_activeGroup = _owner.SelectedBandedListGroup;
			var state = _activeGroup != null;

			_bandedListDesigner.BandedListComponent.Site = _bandedListDesigner.Component.Site;
			// With no group selected, the provider gets a new empty list, so nothing edited there
			// is stored. Otherwise it works on the group's own Filters list, and UpdateAction
			// refreshes the item.
			var fpp = new FiltersPropertyProvider()
			{
				Owner = _bandedListDesigner.Component,
				Filters = !state ? new List<Filter>() : _activeGroup.Group.Filters,
				PropertyDescriptor = TypeDescriptor.GetProperties(_bandedListDesigner.Component.GetType())["CustomData"],
				UpdateAction = () =>
				{
					_bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
				}
			};
			SetFiltersPropertyProvider(fpp);

			// Refreshes right after swapping providers, separately from the UpdateAction callback.
			_bandedListDesigner.BandedListComponent.UpdateCustomReportItemAndNotify();
		}

		#region UI-edit related implementation 

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes so the owner's event stops referencing this page once it is disposed.
			if (disposing)
				_owner.SelectedBandedListGroupChanged -= OnSelectedGroupChanged;

			base.Dispose(disposing);
		}

		public override Guid UserContext => SmartPanelContexts.BandedListGroupsSPFiltersContext;
		#endregion
	}
}

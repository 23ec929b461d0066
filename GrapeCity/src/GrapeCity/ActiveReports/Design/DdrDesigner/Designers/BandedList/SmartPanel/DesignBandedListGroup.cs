/*
 * Wraps one report Group as a list item for the banded list group editors. Reads go straight to
 * the underlying Group. The setters of Name, KeepTogether and the orphan options also tell the
 * owning DesignBandedListGroupCollection, which raises an ItemChanged event for this item.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel
{
	internal class DesignBandedListGroup
	{
		private readonly DesignBandedListGroupCollection _owner;
		private Group _realGroup;
		private GroupWrapper _group;

		public DesignBandedListGroup(Group realGroup,
			DesignBandedListGroupCollection owner)
		{
			_realGroup = realGroup;
			_owner = owner;
		}

		public const string DisplayMemberPropertyName = "Name";

		/// <summary>
		/// Built lazily on first use. The GroupWrapper constructor makes its own placeholder Group,
		/// and Initialize then replaces it with the real group, with the banded list's
		/// CustomReportItem as owner. As a result, edits raise component change notifications on
		/// that report item.
		/// </summary>
		public GroupWrapper Group
		{
			get
			{
				if (_group == null)
				{
					_group = new GroupWrapper(_realGroup.BandedListComponent);
					_group.Initialize(_realGroup, _realGroup.BandedListComponent.CustomReportItem);
				}

				return _group;
			}
		}

		public GrapeCity.ActiveReports.PageReportModel.SortByCollection Sorting => _realGroup.Sorting;

		public GrapeCity.ActiveReports.PageReportModel.Visibility Visibility => _realGroup.Visibility;

		public string Name
		{
			get => Group.Name;
			set
			{
				// Only an actual change is written and announced; assigning the same name does
				// nothing.
				if (Group.Name != value)
				{
					Group.Name = value;
					RaiseItemChanged();
				}
			}
		}

		public HeaderFooterBand Header => _realGroup.Header;

		public HeaderFooterBand Footer => _realGroup.Footer;

		public bool KeepTogether
		{
			get => _realGroup.KeepTogether;
			set
			{
				// The value is written through the Group type's PropertyDescriptor; if none is
				// found, nothing is written. The list is still notified on every assignment, even
				// of an unchanged value, and the same holds for the two orphan setters below.
				var prop = TypeDescriptor.GetProperties(typeof(Group))[nameof(_realGroup.KeepTogether)];
				if (prop != null)
				{
					prop.SetValue(_realGroup, value);
				}

				RaiseItemChanged();
			}
		}

		public bool PreventOrphanedHeader
		{
			get => _realGroup.PreventOrphanedHeader;
			set
			{
				var prop = TypeDescriptor.GetProperties(typeof(Group))[nameof(_realGroup.PreventOrphanedHeader)];
				if (prop != null)
				{
					prop.SetValue(_realGroup, value);
				}

				RaiseItemChanged();
			}
		}

		public bool PreventOrphanedFooter
		{
			get => _realGroup.PreventOrphanedFooter;
			set
			{
				var prop = TypeDescriptor.GetProperties(typeof(Group))[nameof(_realGroup.PreventOrphanedFooter)];
				if (prop != null)
				{
					prop.SetValue(_realGroup, value);
				}

				RaiseItemChanged();
			}
		}

		private void RaiseItemChanged()
		{
			_owner?.NotifyListItemChanged(this);
		}

		public static explicit operator Group(DesignBandedListGroup designBandedListGroup)
		{
			return designBandedListGroup._realGroup;
		}
	}
}

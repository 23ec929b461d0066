/*
 * Keeps the filters page pointed at whichever table group the owner has selected, and picks its
 * context from the owner's kind.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal partial class TableGroupsFiltersPage : FiltersPageBase
	{
		/// <summary>
		/// An owner that is a TableDetailGroupsPage gets the detail-grouping filters context; any
		/// other owner gets the table-groups one.
		/// </summary>
		public override Guid UserContext =>
			_owner is TableDetailGroupsPage
				? SmartPanelContexts.TableDetailGroupingSPFiltersContext
				: SmartPanelContexts.TableGroupsSPFiltersContext;

		private void OnSelectedTableGroupChanged(object sender, EventArgs e)
		{
			// In detail-grouping mode the selection is ignored, so the current provider stays.
			if (_owner.IsDetailGrouping) return;
			_activeTableGroup = _owner.SelectedTableGroup;
			// With no group selected, the page shows the filters of a fresh GroupingWrapper rather
			// than the previous group's filters.
			if ( _activeTableGroup != null)
				SetFiltersPropertyProvider(
					new FiltersPropertyProvider()
					{
						Owner=_owner.Table,
						Filters = _activeTableGroup.Grouping.Filters,
						PropertyDescriptor =  TypeDescriptor.GetProperties(_owner.Table.GetType())["Filters"]
					});
			else
				SetFiltersPropertyProvider(
					new FiltersPropertyProvider()
					{
						Owner = _owner.Table,
						Filters = new GroupingWrapper().Filters,
						PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Table.GetType())["Filters"]
					});
		}

	}
}

/*
 * Points the inherited filter editor at the filters of the group selected in the owner page,
 * always with the owner's table and the table type's Filters descriptor. When no group is
 * selected, the editor gets the filters of a fresh, empty GroupingWrapper. The user context
 * separates settings for detail grouping from settings for regular grouping.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
	internal partial class TableGroupsFiltersPage : FiltersPageBase
	{
		#region Fields

		private DesignTableGroup _activeTableGroup;
		private readonly TableGroupsPageBase _owner;

		#endregion

		#region Private methods

		private void OnSelectedTableGroupChanged(object sender, EventArgs e)
		{
			// In detail-grouping mode, the previous active group and provider stay unchanged.
			if (_owner.IsDetailGrouping) 
				return;
			_activeTableGroup = _owner.SelectedTableGroup;
			if (_activeTableGroup != null)
				SetFiltersPropertyProvider(new FiltersPropertyProvider
				{
					Owner = _owner.Table,
					Filters = _activeTableGroup.Grouping.Filters,
					PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Table.GetType())["Filters"]
				});
			else SetFiltersPropertyProvider(new FiltersPropertyProvider
			{
				Owner = _owner.Table,
				Filters = new GroupingWrapper().Filters,
				PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Table.GetType())["Filters"]
			});
		}

		#endregion

		#region Base properties overrides

		public override Guid UserContext
		{
			get
			{
				// handle by usercontext for shared settings
				if (_owner is TableDetailGroupsPage)
					return SmartPanelContexts.TableDetailGroupingSPFiltersContext;
				return SmartPanelContexts.TableGroupsSPFiltersContext;
			}
		}

		#endregion
	}
}

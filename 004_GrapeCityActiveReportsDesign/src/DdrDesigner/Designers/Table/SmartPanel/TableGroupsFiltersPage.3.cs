/*
 * Binds the filters page to the owner's selected table group, rebuilding its property provider
 * whenever the selection changes, and picks the smart panel context by owner type.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal partial class TableGroupsFiltersPage : FiltersPageBase
    {
        private void OnSelectedTableGroupChanged(object sender, EventArgs e)
        {
            // In detail grouping mode the change is ignored, so the previous active group and
            // provider stay in place.
            if (_owner.IsDetailGrouping)
                return;
            _activeTableGroup = _owner.SelectedTableGroup;
            if (_activeTableGroup != null)
            {
                // Filters come from the group's grouping, but are described through the table
                // type's Filters property.
                SetFiltersPropertyProvider(new FiltersPropertyProvider {
                    Owner = _owner.Table,
                    Filters = _activeTableGroup.Grouping.Filters,
                    PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Table.GetType())["Filters"]
                });
            }
            else
            {
                // With no selected group, a new GroupingWrapper's filters are bound instead of the
                // previous group's.
                SetFiltersPropertyProvider(new FiltersPropertyProvider {
                    Owner = _owner.Table,
                    Filters = new GroupingWrapper().Filters,
                    PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Table.GetType())["Filters"]
                });
            }
        }
        public override Guid UserContext => _owner is TableDetailGroupsPage
            ? SmartPanelContexts.TableDetailGroupingSPFiltersContext
            : SmartPanelContexts.TableGroupsSPFiltersContext;
    }
}

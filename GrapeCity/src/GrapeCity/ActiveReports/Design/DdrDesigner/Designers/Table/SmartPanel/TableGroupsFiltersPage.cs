/*
 * Edits table group filters through FiltersPageBase by swapping in a new FiltersPropertyProvider
 * whenever the owning page's selected group changes. Each provider carries a filter collection and
 * the Filters property descriptor of its owner's type. For a detail grouping owner, the handler
 * returns at once. The provider built in the constructor then stays in place, pointing at the
 * details' grouping filters when that grouping exists.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    /// <summary>
    /// Represents the filters page of the table group.
    /// </summary>
    internal class TableGroupsFiltersPage : FiltersPageBase
    {
        #region Fields
        private DesignTableGroup _activeTableGroup;
        private readonly TableGroupsPageBase _owner;

        /// <summary>
        /// The detail grouping page edits the details' grouping filters from the start; a groups
        /// page follows the owner's selected group.
        /// </summary>
        public TableGroupsFiltersPage(TableDesigner designer, TableGroupsPageBase owner)
            : base(designer.Component.Site, new FiltersPropertyProvider()
            {
                Owner = designer.ReportItem,
                Filters = owner.IsDetailGrouping && designer.ReportItem.Details?.Grouping != null
                    ? designer.ReportItem.Details.Grouping.Filters
                    : new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper().Filters,
                PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(designer.ReportItem.GetType())[@"Filters"]
            })
        {
            // The handler is called once right away, so a groups page shows the current
            // selection's filters rather than the placeholder collection passed to the base
            // constructor.
            _owner = owner;
            _owner.SelectedTableGroupChanged += OnSelectedTableGroupChanged;
            OnSelectedTableGroupChanged(this, System.EventArgs.Empty);
        }

        private void OnSelectedTableGroupChanged(object sender, System.EventArgs e)
        {
            // Detail grouping keeps the filters bound in the constructor; selection changes never
            // rebind them.
            if (_owner.IsDetailGrouping)
                return;

            _activeTableGroup = _owner.SelectedTableGroup;
            if (_activeTableGroup != null)
            {
                // Points the editor at the selected group's own filter collection, reached through
                // its lazily built Grouping wrapper.
                SetFiltersPropertyProvider(new FiltersPropertyProvider()
                {
                    Owner = _owner.Table,
                    Filters = _activeTableGroup.Grouping.Filters,
                    PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(_owner.Table.GetType())[@"Filters"]
                });
            }
            else
            {
                // With no selection, the editor gets the Filters of a fresh GroupingWrapper that
                // was never initialized from a table group. Edits made there are not tied to any
                // group.
                SetFiltersPropertyProvider(new FiltersPropertyProvider()
                {
                    Owner = _owner.Table,
                    Filters = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GroupingWrapper().Filters,
                    PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(_owner.Table.GetType())[@"Filters"]
                });
            }
        }
        #endregion

        /// <summary>
        /// Detail grouping owners get their own filters context id.
        /// </summary>
        public override System.Guid UserContext
        {
            get
            {
                if (_owner is TableDetailGroupsPage)
                {
                    return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableDetailGroupingSPFiltersContext;
                }
                else
                {
                    return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.TableGroupsSPFiltersContext;
                }
            }
        }
    }
}

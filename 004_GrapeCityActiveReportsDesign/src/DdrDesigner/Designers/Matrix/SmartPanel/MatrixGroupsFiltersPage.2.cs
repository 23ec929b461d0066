/*
 * Keeps the inherited filters editor pointed at the filter list of the grouping that the owner
 * page has selected. The base first gets a provider whose Owner is the matrix report item and
 * whose Filters is a new empty list, along with the descriptor of that item's Filters property.
 * Each SelectedGroupingChanged event with an active grouping swaps in a provider that holds the
 * grouping's own Filters collection.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    internal sealed partial class MatrixGroupsFiltersPage : FiltersPageBase
    {
        public MatrixGroupsFiltersPage(Matrix.MatrixDesigner matrixDesigner, MatrixGroupsPageBase owner) : 
            base(matrixDesigner.ReportItem.Site, new FiltersPropertyProvider
            {
                Owner = matrixDesigner.ReportItem,
                Filters = new System.Collections.Generic.List<Filter>(),
                PropertyDescriptor = TypeDescriptor.GetProperties(matrixDesigner.ReportItem.GetType())["Filters"]
            })
        {
            _owner = owner;
            this._owner.SelectedGroupingChanged += OnSelectedGroupingChanged;
        }

        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            // With no active grouping, the previous provider stays in place.
            if (_owner.HasActiveGrouping())
            {
                this.SetFiltersPropertyProvider(new FiltersPropertyProvider
                {
                    Owner = _owner.Matrix,
                    Filters = _owner.GetGroupingWrapper().Filters,
                    PropertyDescriptor = TypeDescriptor.GetProperties(_owner.Matrix.GetType())["Filters"]
                });
            }
        }

        public override Guid UserContext
        {
            get
            {
                return _owner is MatrixColumnGroupsListPage ?
                    SmartPanelContexts.MatrixColumnGroupsSPFiltersContext : SmartPanelContexts.MatrixRowGroupsSPFiltersContext;
            }
        }
    }
}

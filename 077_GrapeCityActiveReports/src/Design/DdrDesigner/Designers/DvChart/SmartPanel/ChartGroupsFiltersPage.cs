/*
 * Shows and edits the filters of the grouping currently selected in a chart grouping list page.
 * The page starts with an empty filter list bound to the report item's Filters property
 * descriptor. Each time the owner's selected grouping changes, it installs a provider built with
 * SynchronizeFilters as its delegate and holding that grouping's filters. When the base page
 * commits edits, DoActualCollectionUpdate hands the items to that provider, and SynchronizeFilters
 * pushes them to the owner through SetFilters. The constructor's event subscription is undone in
 * Dispose.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartGroupsFiltersPage : FiltersPageBase
    {
        private readonly ChartGroupingPageBase _listOwner;
        private readonly DvChartDesigner _designer;

        #region Constructor

        public ChartGroupsFiltersPage(DvChartDesigner designer, ChartGroupingPageBase listOwner)
            : base(designer.ReportItem.Site, new FiltersPropertyProvider
            {
                Owner = designer.ReportItem,
                Filters = new List<Filter>(),
                PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(designer.ReportItem.GetType())["Filters"]
            })
        {
            _designer = designer;
            _listOwner = listOwner;
            // The owner's event keeps a reference to this page until the handler is removed in
            // Dispose.
            _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Overrides

        protected override void DoActualCollectionUpdate(IList<Filter> items)
        {
            // The 'as' cast yields null if the base holds another provider type, and then the
            // update is dropped.
            FiltersPropertyProvider filtersPropertyProvider = this.FiltersPropertyProvider as FiltersPropertyProvider;
            if (filtersPropertyProvider != null)
            {
                filtersPropertyProvider.SynchronizeFilters(items);
            }
        }

        #endregion

        #region Implementation

        public void SynchronizeFilters(IList<Filter> items)
        {
            _listOwner.SetFilters(items);
        }

        /// <summary>
        /// Replaces the whole provider instead of editing the old one, so the filter editor always
        /// shows the list of the current selection.
        /// </summary>
        private void OnSelectedGroupingChanged(object sender, EventArgs e)
        {
            GroupingWrapper groupingWrapper = _listOwner.GetGroupingWrapper();
            if (groupingWrapper != null)
            {
                SetFiltersPropertyProvider(new FiltersPropertyProvider(SynchronizeFilters)
                {
                    Owner = _designer.ReportItem,
                    Filters = groupingWrapper.Filters,
                    PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
                });
            }
            else
            {
                // With no selection, a new wrapper supplies an empty filter list, so the page
                // still has a provider to show.
                var group = new GroupingWrapper();

                SetFiltersPropertyProvider(new FiltersPropertyProvider(SynchronizeFilters)
                {
                    Owner = _designer.ReportItem,
                    Filters = group.Filters,
                    PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
                });
            }
            // Runs after the provider swap so child enabled states reflect the new provider.
            SetChildEnabledState();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The owner's type picks the context: category list pages get the category filters
        /// context, and every other owner gets the series one.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return (_listOwner is ChartCategoryGroupingListPage) ?
                    ChartUserContexts.ChartDataCategoryGroupsSPFiltersContext : ChartUserContexts.ChartDataSeriesGroupsSPFiltersContext;
            }
        }
        #endregion
    }
}

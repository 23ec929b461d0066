/*
 * Hosts the filter list of the grouping selected in the owning grouping list page. Until the owner
 * raises SelectedGroupingChanged, the page edits a new empty list. On each change it swaps in a
 * new property provider whose Filters list comes from the owner's active grouping wrapper, or from
 * a fresh wrapper when none is active. Every provider names the report item as owner and uses the
 * descriptor of the report item type's Filters property.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartGroupsFiltersPage : FiltersPageBase
    {
        /// <summary>
        /// The base receives a placeholder provider with an empty list, since no grouping has been
        /// selected yet.
        /// </summary>
        public ChartGroupsFiltersPage(ChartDesigner designer, ChartGroupingPageBase owner)
                            : base(designer.ReportItem.Site, new FiltersPropertyProvider()
                            {
                                Owner = designer.ReportItem,
                                Filters = new System.Collections.Generic.List<Filter>(),
                                PropertyDescriptor = TypeDescriptor.GetProperties(designer.ReportItem.GetType())["Filters"]
                            })
        {
            _designer = designer;
            _listOwner = owner;
            // Subscribing here keeps this page's provider in step with the owner's selection.
            _listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
        }

        private void OnSelectedGroupingChanged(object? sender, EventArgs e)
        {
            if (_listOwner.HasActiveGrouping())
            {
                // The list handed over is the Filters of the wrapper the owner returns for the
                // active grouping.
                this.SetFiltersPropertyProvider(new FiltersPropertyProvider()
                {
                    Owner = _designer.ReportItem,
                    Filters = _listOwner.GetGroupingWrapper().Filters,
                    PropertyDescriptor = TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
                });
            }
            else
            {
                // When nothing is active, edits go to the list of a new wrapper rather than to one
                // obtained from the owner.
                this.SetFiltersPropertyProvider(new FiltersPropertyProvider()
                {
                    Owner = _designer.ReportItem,
                    Filters = new GroupingWrapper().Filters,
                    PropertyDescriptor = TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
                });
            }
        }

        public override Guid UserContext
        {
            get
            {
                // The owner's type picks the category-groups or series-groups filters context.
                return _listOwner is ChartCategoryGroupingListPage
                    ? Design.Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPFiltersContext
                    : Design.Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPFiltersContext;
            }
        }
    }
}

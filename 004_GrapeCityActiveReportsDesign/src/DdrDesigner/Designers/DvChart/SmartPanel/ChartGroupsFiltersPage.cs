/*
 * Provides a chart smart-panel filters page whose filter list follows the grouping currently
 * selected on an owning grouping page. Each selection change swaps in a property provider bound to
 * that grouping's filters, or to a fresh empty grouping's filters when nothing is selected. Edits
 * reach the owner page only when a grouping is selected, through the provider's SynchronizeFilters
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartGroupsFiltersPage : FiltersPageBase
	{
		private readonly DvChartDesigner _designer;
		private readonly ChartGroupingPageBase _listOwner;

		/// <summary>
		/// Starts on an empty list with no write-back callback until the first selection change.
		/// </summary>
		public ChartGroupsFiltersPage(DvChartDesigner designer, ChartGroupingPageBase listOwner)
			: base(designer.ReportItem.Site, new FiltersPropertyProvider()
			{
				Owner = designer.ReportItem,
				Filters = new List<Filter>(),
				PropertyDescriptor = TypeDescriptor.GetProperties(designer.ReportItem.GetType())["Filters"]
			})
		{
			_designer = designer;
			_listOwner = listOwner;
			_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing stops the owner page from calling into a disposed page.
				_listOwner.SelectedGroupingChanged -= OnSelectedGroupingChanged;
			}
			base.Dispose(disposing);
		}

		protected override void DoActualCollectionUpdate(IList<Filter> filters)
		{
			var provider = FiltersPropertyProvider as FiltersPropertyProvider;
			// The conditional call skips syncing when the current provider is not a
			// FiltersPropertyProvider.
			provider?.SynchronizeFilters(filters);
		}
		
		public void SynchronizeFilters(IList<Filter> filters)
		{
			_listOwner.SetFilters(filters);
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			var wrapper = _listOwner.GetGroupingWrapper();
			if (wrapper != null)
			{
				// Passing SynchronizeFilters routes edits to the owner's SetFilters.
				SetFiltersPropertyProvider(new FiltersPropertyProvider(SynchronizeFilters)
				{
					Owner = _designer.ReportItem,
					Filters = wrapper.Filters,
					PropertyDescriptor = TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
				});
			}
			else
			{
				// No callback here, so edits to this placeholder list are never written back.
				SetFiltersPropertyProvider(new FiltersPropertyProvider()
				{
					Owner = _designer.ReportItem,
					Filters = new GroupingWrapper().Filters,
					PropertyDescriptor = TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
				});
			}

			// Runs after every provider swap, so child enabled state follows the new provider.
			SetChildEnabledState();
		}

		public override Guid UserContext
		{
			get
			{
				// Any owner other than the category list page gets the series context.
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return SmartPanelContexts.ChartDataCategoryGroupsSPFiltersContext;
				}
				else
				{
					return SmartPanelContexts.ChartDataSeriesGroupsSPFiltersContext;
				}
			}
		}
	}
}

/*
 * Edits the filters of the grouping selected in a category or series grouping list through the
 * shared filters page. The page starts with an empty filter list owned by the report item. On
 * every SelectedGroupingChanged from the list owner, it swaps in a new property provider: the
 * selected grouping wrapper's filters when there is an active grouping, otherwise the filters of a
 * new empty wrapper.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartGroupsFiltersPage : FiltersPageBase
	{
		private readonly ChartGroupingPageBase _listOwner;
		private readonly ChartDesigner _designer;

		/// <summary>
		/// Until the list owner first raises SelectedGroupingChanged, the page edits a new empty
		/// list tied to the report item's Filters property descriptor.
		/// </summary>
		public ChartGroupsFiltersPage(ChartDesigner designer, ChartGroupingPageBase listOwner) :
			base(designer.ReportItem.Site,
				new FiltersPropertyProvider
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

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			if (_listOwner.HasActiveGrouping())
			{
				SetFiltersPropertyProvider(new FiltersPropertyProvider
				{
					Owner = _designer.ReportItem,
					Filters = _listOwner.GetGroupingWrapper().Filters,
					PropertyDescriptor = TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
				});
			}
			else
			{
				SetFiltersPropertyProvider(new FiltersPropertyProvider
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
				if (_listOwner is ChartCategoryGroupingListPage)
				{
					return SmartPanelContexts.ChartDataCategoryGroupsSPFiltersContext;
				}
				return SmartPanelContexts.ChartDataSeriesGroupsSPFiltersContext;
			}
		}
	}
}

/*
 * Keeps the inherited filters editor bound to the Filters list of the grouping selected in the
 * owner page, building a new property provider on each selection change. Before the first
 * selection, and whenever no grouping is active, the provider holds a new empty list, so edits
 * made then reach no grouping.
 */
using System;
using System.ComponentModel;

using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartGroupsFiltersPage : FiltersPageBase
	{
		private readonly ChartGroupingPageBase _listOwner;
		private readonly ChartDesigner _designer;

		public ChartGroupsFiltersPage(ChartDesigner chartDesigner, ChartGroupingPageBase listOwner)
			: base(chartDesigner.ReportItem.Site, new FiltersPropertyProvider
				{
					Owner = chartDesigner.ReportItem,
					Filters = new global::System.Collections.Generic.List<GrapeCity.ActiveReports.PageReportModel.Filter>(),
					PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(chartDesigner.ReportItem.GetType())["Filters"]
				})
		{
			_designer = chartDesigner;
			_listOwner = listOwner;
			_listOwner.SelectedGroupingChanged += OnSelectedGroupingChanged;
		}

		private void OnSelectedGroupingChanged(object sender, EventArgs e)
		{
			// In both branches the owner and property descriptor stay the report item and its
			// Filters property. Only the Filters list differs: it comes from the active grouping's
			// wrapper or from a new empty wrapper.
			if (_listOwner.HasActiveGrouping())
			{
				SetFiltersPropertyProvider(new FiltersPropertyProvider
				{
					Owner = _designer.ReportItem,
					Filters = _listOwner.GetGroupingWrapper().Filters,
					PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
				});
			}
			else
			{
				SetFiltersPropertyProvider(new FiltersPropertyProvider
				{
					Owner = _designer.ReportItem,
					Filters = new GroupingWrapper().Filters,
					PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(_designer.ReportItem.GetType())["Filters"]
				});
			}
		}

		/// <inheritdoc />
		public override Guid UserContext => _listOwner is ChartCategoryGroupingListPage
			? Win.Internal.SmartPanelContexts.ChartDataCategoryGroupsSPFiltersContext
			: Win.Internal.SmartPanelContexts.ChartDataSeriesGroupsSPFiltersContext;
	}
}

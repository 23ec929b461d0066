/*
 * A chart data filters page that reuses the shared FiltersPageBase by giving it a provider built
 * over the chart designer's report item, and that reports the chart data filters user context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataFiltersPage : FiltersPageBase
	{
		public ChartDataFiltersPage(DvChartDesigner designer)
			: base(designer.ReportItem.Site, new ChartFiltersPropertyProvider(designer))
		{
		}

		public override Guid UserContext => ChartUserContexts.ChartDataSPGroupFiltersContext;

		/// <summary>
		/// Adapts the chart report item for the filters page: the item is the owner, its Filters
		/// list is the data, and the Filters property descriptor is looked up by name on the chart
		/// definition type.
		/// </summary>
		private sealed class ChartFiltersPropertyProvider : IFiltersPropertyProvider
		{
			private readonly DvChartDesigner _designer;

			public ChartFiltersPropertyProvider(DvChartDesigner designer)
			{
				_designer = designer;
			}

			public IComponent Owner => _designer.ReportItem;
			public PropertyDescriptor PropertyDescriptor => TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart))["Filters"];

			public IList<Filter> Filters => _designer.ReportItem.Filters;

			public void Update()
			{
			}
		}
	}
}

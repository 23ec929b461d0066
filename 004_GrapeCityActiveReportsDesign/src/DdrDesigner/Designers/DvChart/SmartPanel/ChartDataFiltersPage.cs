/*
 * Filters page for the whole chart. The shared filters page base gets the chart report item's site
 * and a provider that points it at the chart's own filter list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartDataFiltersPage : FiltersPageBase
    {
        public ChartDataFiltersPage(DvChartDesigner chartDesigner)
            : base(chartDesigner.ReportItem.Site, new ChartFiltersPropertyProvider(chartDesigner))
        {

        }

        public override Guid UserContext => SmartPanelContexts.ChartDataSPGroupFiltersContext;

        /// <summary>
        /// The provider exposes the chart report item as owner, the Filters property descriptor of
        /// the Chart type found by name, and the report item's Filters list itself, and Update has
        /// nothing extra to refresh.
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

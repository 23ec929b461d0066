/*
 * Connects the shared filters page to the chart's Filters list through a provider. The provider
 * names the chart report item as owner, takes the Filters property descriptor from the Chart model
 * type, and exposes the live filter list.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataFiltersPage : FiltersPageBase
    {
        public ChartDataFiltersPage(ChartDesigner designer) : base(designer.ReportItem.Site, new ChartFiltersPropertyProvider(designer))
        {
        }

        public override Guid UserContext => SmartPanelContexts.ChartDataSPGroupFiltersContext;

        private sealed class ChartFiltersPropertyProvider : IFiltersPropertyProvider
        {
            private readonly ChartDesigner _designer;

            public ChartFiltersPropertyProvider(ChartDesigner designer) => _designer = designer;

            public IComponent Owner => _designer.ReportItem;

            public PropertyDescriptor PropertyDescriptor => TypeDescriptor.GetProperties(typeof(PageReportModel.Chart))["Filters"];

            /// <summary>
            /// Returns the report item's own list, so edits made by the page land directly on the
            /// chart.
            /// </summary>
            public IList<Filter> Filters => _designer.ReportItem.Filters;

            /// <summary>
            /// Filters are edited in place in the list above, so no extra step is needed here.
            /// </summary>
            public void Update()
            {
                // Nothing to update
            }
        }
    }
}

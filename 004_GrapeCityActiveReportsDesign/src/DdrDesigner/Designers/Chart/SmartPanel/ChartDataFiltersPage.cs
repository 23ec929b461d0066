/*
 * Supplies the chart's smart-panel filters page by giving the shared filters page base an adapter.
 * The adapter exposes the chart report item as owner, the Filters property descriptor of the chart
 * model type, and the chart's filter list. Each property reads through the designer's current
 * report item on every access instead of caching it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal partial class ChartDataFiltersPage : FiltersPageBase
    {
        public ChartDataFiltersPage(ChartDesigner designer)
            : base(designer.ReportItem.Site, new ChartFiltersPropertyProvider(designer))
        {
        }

        public override Guid UserContext { get { return SmartPanelContexts.ChartDataSPGroupFiltersContext; } }

        private sealed partial class ChartFiltersPropertyProvider : IFiltersPropertyProvider
        {
            public ChartFiltersPropertyProvider(ChartDesigner designer)
            {
                _designer = designer;
            }

            public IComponent Owner => _designer.ReportItem;

            public PropertyDescriptor PropertyDescriptor =>
                TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Chart))["Filters"];

            /// <summary>
            /// The cast assumes the designer's report item is a DataRegion; any other type throws
            /// InvalidCastException here.
            /// </summary>
            public IList<Filter> Filters => ((DataRegion)_designer.ReportItem).Filters;

            /// <summary>
            /// Update has no body, so calling it recomputes nothing.
            /// </summary>
            public void Update()
            {
            }
        }
    }
}

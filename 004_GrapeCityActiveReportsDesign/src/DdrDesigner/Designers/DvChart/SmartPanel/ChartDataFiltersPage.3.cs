/*
 * Supplies the chart's filter editing page. It passes the base filters page the chart's site and a
 * provider that exposes the chart report item, the descriptor of the Filters property and the
 * item's live filter list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartDataFiltersPage : FiltersPageBase
    {
        public ChartDataFiltersPage(DvChartDesigner designer) : base(designer.ReportItem.Site,
            new ChartFiltersPropertyProvider(designer))
        {

        }

        private sealed class ChartFiltersPropertyProvider : IFiltersPropertyProvider
        {
            private readonly DvChartDesigner _designer;

            public ChartFiltersPropertyProvider(DvChartDesigner designer)
            {
                _designer = designer;
            }

            public System.ComponentModel.IComponent Owner => _designer.ReportItem;

            /// <summary>
            /// The descriptor is looked up by name among the Chart type's properties, not from the
            /// report item instance.
            /// </summary>
            public System.ComponentModel.PropertyDescriptor PropertyDescriptor =>  System.ComponentModel.TypeDescriptor.GetProperties(typeof(PageReportModel.DV.Chart))["Filters"];

            public IList<Filter> Filters => _designer.ReportItem.Filters;

            /// <summary>
            /// Has an empty body, so a call to it changes nothing.
            /// </summary>
            public void Update()
            {
            }
        }

        /// <summary>
        /// Filters context for the chart data group of the smart panel.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.ChartDataSPGroupFiltersContext;
    }
}

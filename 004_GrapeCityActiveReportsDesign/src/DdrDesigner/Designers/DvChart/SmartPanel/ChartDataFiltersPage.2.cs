/*
 * Supplies the shared filters page with a provider bound to the chart report item, so the base
 * page edits the chart's Filters list. The provider names the owning component, the Filters
 * property descriptor taken from the Chart type, and the list itself; its Update does nothing.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Connections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartDataFiltersPage : FiltersPageBase
  {

    /// <summary>
    /// The report item's site is passed to the base page together with the provider.
    /// </summary>
    public ChartDataFiltersPage( DvChartDesigner designer ) 
      : base( designer.ReportItem.Site, new ChartFiltersPropertyProvider( designer ) )
    {
    }

    public override Guid UserContext => Win.Internal.SmartPanelContexts.ChartDataSPGroupFiltersContext;

    private sealed partial class ChartFiltersPropertyProvider : IFiltersPropertyProvider
    {
      public ChartFiltersPropertyProvider( DvChartDesigner designer )
      {
        _designer = designer;
      }

      public IComponent Owner
      {
        get { return _designer.ReportItem; }
      }

      public PropertyDescriptor PropertyDescriptor
      {
        // Looked up by name on the Chart type rather than on the instance; TypeDescriptor returns
        // null if no property has that name.
        get { return TypeDescriptor.GetProperties( typeof( Core.ReportItems.Chart.Definition.Chart ) )["Filters"]; }
      }

      public IList<Filter> Filters
      {
        get { return _designer.ReportItem.Filters; }
      }

      public void Update()
      {
      }
    }
  }
}

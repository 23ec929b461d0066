/*
 * Provides the filters page of the chart smart panel by passing FiltersPageBase the chart's site
 * and a small provider object. The provider exposes the designer's report item as the owner and
 * that item's Filters list as the live collection. It also supplies the Filters property
 * descriptor taken from the Chart type. Every read goes through the designer at call time, so the
 * provider holds no copy of the filters.
 */
using ISite = System.ComponentModel.ISite;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartDataFiltersPage : FiltersPageBase
  {
    public ChartDataFiltersPage(DvChartDesigner designer)
      : base(designer.ReportItem.Site, new ChartFiltersPropertyProvider(designer))
    {
    }

    public override Guid UserContext
    {
      get
      {
        return SmartPanelContexts.ChartDataSPGroupFiltersContext;
      }
    }

    private sealed class ChartFiltersPropertyProvider : IFiltersPropertyProvider
    {
      private readonly DvChartDesigner _designer;
      public ChartFiltersPropertyProvider(DvChartDesigner designer)
      {
        _designer = designer;
      }

      public IComponent Owner
      {
        get { return _designer.ReportItem; }
      }

      public System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.Filter> Filters
      {
        get { return _designer.ReportItem.Filters; }
      }

      public PropertyDescriptor PropertyDescriptor
      {
        // The descriptor is looked up on the Chart model type rather than on an instance, so it is
        // the same for every chart.
        get { return TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.DV.Chart))["Filters"]; }
      }


      public void Update()
      {
      }
    }
  }
}

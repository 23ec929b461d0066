using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

using System.Drawing.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart {
  // ReSharper disable once InheritdocConsiderUsage
  /// <inheritdoc />
  internal sealed class DataSeriesDesignersCollection : DesignCollection<DataSeries, DataSeriesDesigner> {
    private readonly ReportItem _parent;
    private readonly Plot _plot;
    private readonly DvChartDesigner _chart;

    /// <summary>
    /// The chart is kept so new series can be numbered from the selected plot and can share the
    /// chart's verbs.
    /// </summary>
    public DataSeriesDesignersCollection(Collection<DataSeries> series, ReportItem parent, Plot plot, DvChartDesigner chart) {
      _parent = parent;
      _plot = plot;
      _chart = chart;

      Initialize(series);
    }

    /// <summary>
    /// Creates a new DataSeries-Objects and returns it.
    /// </summary>
    /// <param name="type"></param>
    /// <returns>A new DataSeries-Object</returns>
    protected override DataSeries CreateItem(System.Type type) {
      // The name comes from this collection and is always unique. The value expression is numbered
      // by the selected plot's series count. Example: with 2 series it is "Series2", even if that
      // name is already in use.
      return PlotDesigner.CreateDefaultDataSeries(_plot, GetNewItemName("Series"), ExpressionInfo.FromString($"Series{_chart.SelectedPlot!.DataSeries.Count}"), _plot.DataSeries.Count);
    }

    /// <summary>
    /// Creates a new DataSeriesDesigner object.
    /// </summary>
    /// <param name="item">New object will be targeted to the provided DataSeries-Object</param>
    /// <returns></returns>
    public override DataSeriesDesigner CreateDesigner(DataSeries item) {
      return new DataSeriesDesigner(item, _parent, _plot, _chart.Verbs);
    }

    /// <summary>
    /// Returns the template itself if it is free, otherwise the first free "template n" counting up
    /// from 1. Example: with "Series" and "Series 1" taken, it returns "Series 2".
    /// </summary>
    public string GetNewItemName(string template) {
      if (!this.Any(d => d.Name == template)) {
        return template;
      }
      int n = 0;
      var name = "";
      do {
        name = $"{template} {++n}";
      } while (this.Any(d => d.Name == name));
      return name;
    }
  }

  // ReSharper disable once InheritdocConsiderUsage
  /// <inheritdoc />
  internal sealed class DataSeriesCollectionEditor : CollectionEditorBase {
    public DataSeriesCollectionEditor(System.Type type) : base(type) {}

    protected override string? GetDisplayText(object? value) {
      // Takes the name from the value passed in.
      var item = value as DataSeriesDesigner;
      return item?.Component.Name;
    }
  }
}

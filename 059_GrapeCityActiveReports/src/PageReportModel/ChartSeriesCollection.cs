using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Collection of <see cref="ChartSeries"/>
  /// </summary>
  [Serializable]
  public sealed class ChartSeriesCollection : Collection<ChartSeries>
  {
    /// <summary>
    /// Constructs an instance of <see cref="ChartSeriesCollection"/>
    /// </summary>
    public ChartSeriesCollection()
    {
    }

    /// <summary>
    /// Adds range of instances to collection
    /// </summary>
    /// <param name="collection">IEnumerable of <see cref="ChartSeries"/> instances</param>
    public void AddRange(IEnumerable<ChartSeries> collection)
    {
      // A null source is ignored rather than treated as an error, so callers can pass an optional
      // list straight through.
      if (collection == null)
        return;
      foreach (var item in collection)
      {
        // Add goes through Collection<T>, so any insert override in this type still runs; null
        // items are added as they are.
        this.Add(item);
      }
    }
  }
}

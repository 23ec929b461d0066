/*
 * A serializable list of DataPoint objects that adds a bulk append.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// A collection of DataPoints.
  /// </summary>
  [Serializable]
  public sealed class DataPointCollection : Collection<DataPoint>
  {
    public DataPointCollection() { }

    /// <summary>
    /// A null source is ignored; otherwise items are appended one at a time through Add, in
    /// enumeration order.
    /// </summary>
    public void AddRange(IEnumerable<DataPoint> collection)
    {
      if (collection == null)
      {
        return;
      }

      foreach (var dataPoint in collection)
      {
        Add(dataPoint);
      }
    }
  }
}

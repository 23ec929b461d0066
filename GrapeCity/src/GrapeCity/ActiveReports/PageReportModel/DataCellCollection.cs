/*
 * A plain serializable list of DataCell objects with standard Collection behaviour.
 */
using System;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// A collection of DataCells
  /// </summary>
  [Serializable]
  public sealed class DataCellCollection : Collection<DataCell>
  {
    public DataCellCollection() { }
  }
}

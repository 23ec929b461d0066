/*
 * A plain serializable list of DataRow objects with standard Collection behaviour.
 */
using System;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// A collection of DataRows
  /// </summary>
  [Serializable]
  public sealed class DataRowCollection : Collection<DataRow>
  {
    public DataRowCollection() { }
  }
}

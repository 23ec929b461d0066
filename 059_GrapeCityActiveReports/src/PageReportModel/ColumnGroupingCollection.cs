/*
 * Serializable ItemCollection of ColumnGrouping items whose internal constructor limits creation
 * to this assembly.
 */
using System;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  ///   Collection of <see cref="ColumnGrouping"/> instances.
  /// </summary>
  [Serializable]
  public sealed class ColumnGroupingCollection : ItemCollection<ColumnGrouping>
  {
    internal ColumnGroupingCollection()
    {
    }
  }
}

/*
 * Decides when two report data sets count as the same by value, so lookups can match data sets
 * that are separate objects. Equals and GetHashCode read the same three strings, which keeps equal
 * data sets on equal hashes.
 */
using System.Collections.Generic;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Comparer of two data set instances.
  /// </summary>
  internal class DataSetEqualityComparer : IEqualityComparer<PageReportModel.IDataSet>
  {
    /// <summary>
    /// The comparer holds no state, so this one shared object can be reused by every caller.
    /// </summary>
    public static readonly IEqualityComparer<PageReportModel.IDataSet> Instance = new DataSetEqualityComparer();

    public bool Equals(PageReportModel.IDataSet x, PageReportModel.IDataSet y)
    {
      if (ReferenceEquals(x, y))
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      // String == compares ordinally and case-sensitively, so "Orders" and "orders" are different
      // names.
      return 
        x.Name == y.Name &&
        x.Query.CommandText == y.Query.CommandText &&
        x.Query.DataSourceName == y.Query.DataSourceName;
    }

    public int GetHashCode(PageReportModel.IDataSet obj)
    {
      if (obj == null)
      {
        return 0;
      }

      int hashName = obj.Name == null ? 0 : obj.Name.GetHashCode();
      int hashCommandText = obj.Query.CommandText == null ? 0 : obj.Query.CommandText.GetHashCode();
      int hashDataSourceName = obj.Query.DataSourceName == null ? 0 : obj.Query.DataSourceName.GetHashCode();

      return hashName ^ hashCommandText ^ hashDataSourceName;
    }
  }
}

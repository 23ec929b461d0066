/*
 * Treats two report data sources as the same when their shared reference, name and connection
 * string all match, even if they are separate objects. GetHashCode hashes exactly the fields that
 * Equals compares, so equal sources land in the same hash bucket.
 */
using System.Collections.Generic;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Comparer of two data source instances.
  /// </summary>
  internal class DataSourceEqualityComparer : IEqualityComparer<PageReportModel.DataSource>
  {
    public static readonly IEqualityComparer<PageReportModel.DataSource> Instance = new DataSourceEqualityComparer();

    public bool Equals(PageReportModel.DataSource x, PageReportModel.DataSource y)
    {
      if (ReferenceEquals(x, y))
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      // All three checks are ordinal string comparisons, so two sources with null references and
      // identical names and connect strings compare equal.
      return
        x.DataSourceReference == y.DataSourceReference &&
        x.Name == y.Name &&
        x.ConnectionProperties.ConnectString == y.ConnectionProperties.ConnectString;
    }

    public int GetHashCode(PageReportModel.DataSource obj)
    {
      if (obj == null)
      {
        return 0;
      }

      int hashName = obj.Name == null ? 0 : obj.Name.GetHashCode();
      int hashReference = obj.DataSourceReference == null ? 0 : obj.DataSourceReference.GetHashCode();
      int hashConnection = obj.ConnectionProperties.ConnectString == null ? 0 : obj.ConnectionProperties.ConnectString.GetHashCode();

      return hashName ^ hashReference ^ hashConnection;
    }
  }
}

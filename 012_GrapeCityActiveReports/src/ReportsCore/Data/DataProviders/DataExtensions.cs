/*
 * Extension helpers for ADO.NET readers. ReadAll turns a reader into a lazy sequence of rows. The
 * getters look up a column by name, read its raw value and convert it with the invariant culture,
 * so results do not depend on the thread culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
  internal static class DataExtensions
  {
    public static IEnumerable<IDataRecord> ReadAll(this IDataReader reader)
    {
      while (reader.Read())
      {
        // Each item is the same reader object at its current row. A record must be read before the
        // sequence advances, and storing the items keeps references to one reader.
        yield return reader;
      }
    }

    public static string GetString(this IDataRecord record, string name)
    {
      return Convert.ToString(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
    }

    public static int GetInt32(this IDataRecord record, string name)
    {
      return Convert.ToInt32(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
    }

    public static bool GetBoolean(this IDataRecord record, string name)
    {
      return Convert.ToBoolean(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
    }

    public static bool IsDBNull(this IDataRecord record, string name)
    {
      // True only when the stored value is DBNull.Value. An unknown column name makes GetOrdinal
      // throw rather than return false.
      return record.GetValue(record.GetOrdinal(name)) == DBNull.Value;
    }
  }
}

/*
 * Maps a CSV column type from the connection string to the CLR type used for its values, as an
 * extension method on that enum.
 */
using System;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
internal static class DataTypeResolver
{
  /// <summary>
  /// String and any value outside the listed members both map to string, so a cast integer naming
  /// no member still yields a usable type. Float maps to single precision, not double.
  /// </summary>
  internal static Type ToClrType(this CsvConnectionString
    .ColumnType columnType)
  {
    switch (columnType)
    {
      case CsvConnectionString.ColumnType.Boolean:
      {
        return typeof(bool);
      }
      case CsvConnectionString.ColumnType.DateTime:
      {
        return typeof(DateTime);
      }
      case CsvConnectionString.ColumnType.Float:
      {
        return typeof(float);
      }
      case CsvConnectionString.ColumnType.Integer:
      {
        return typeof(int);
      }
      case CsvConnectionString.ColumnType.Long:
      {
        return typeof(long);
      }
      case CsvConnectionString.ColumnType.Decimal:
      {
        return typeof(decimal);
      }
      case CsvConnectionString.ColumnType.Double:
      {
        return typeof(double);
      }
      case CsvConnectionString.ColumnType.String:
      {
        return typeof(string);
      }
      default:
      {
        return typeof(string);
      }
    }
  }
}
}

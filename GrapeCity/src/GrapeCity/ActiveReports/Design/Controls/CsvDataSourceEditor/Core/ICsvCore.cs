/*
 * CSV editing contracts. A core maps CLR types to CSV column types, generates and localizes column
 * names, and holds a resource provider that checks whether a path exists and opens it for reading.
 * CsvDataType distinguishes fixed from delimited layouts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GrapeCity.BI.Data.DataProviders.Csv;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
  internal enum CsvDataType
  {
    Fixed,
    Delimited
  }

  internal interface ICsvCore
  {
    ICsvResourceProvider ResourceProvider { get; set; }
    CsvConnectionString.ColumnType ConvertType(Type type);
    IEnumerable<string> GenerateColumnNames(string source, string[] names);
    string LocalizeDefaultColumnName(string name, CsvConnectionString connectionString, int columnIndex, int columnCount);
  }

  internal interface ICsvResourceProvider
  {
    bool IsExists(string path);
    Stream OpenRead(string path);
  }
}

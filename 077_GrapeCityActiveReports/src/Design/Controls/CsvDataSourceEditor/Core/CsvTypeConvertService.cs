/*
 * Types for the CSV data source editor. CsvDataType says whether data is fixed-width or delimited.
 * ICsvCore maps .NET types to CSV column types, builds and localizes column names, and holds a
 * settable ICsvResourceProvider, which checks whether a path exists and opens it for reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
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
        IEnumerable<string> GenerateColumnNames(string columnNamePattern, string[] columns);
        string LocalizeDefaultColumnName(string columnName, CsvConnectionString connectionString, int startRow, int index);
    }

    internal interface ICsvResourceProvider
    {
        bool IsExists(string path);
        Stream OpenRead(string path);
    }
}

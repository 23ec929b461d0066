/*
 * Returns the field names of a section report's data source. GetFields chooses the path by the
 * source's type name. Database types go through OpenReader, and a list data source uses its own
 * reader. Other sources are matched by the runtime type of their component: a reader, a DataTable,
 * a DataSet table named by DataMember, or a DataView. An unrecognized or missing source gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.ARFields
{
  internal static class SectionReportFieldsHelper
  {
    private const string LicenseKey = "<LICENSE_KEY>";

    public static IList<string> GetFields(
      SectionReportWrapper report,
      Credentials? credentials)
    {
      DataSource dataSource = report.DataSource;
      if (dataSource == null)
        return (IList<string>) new List<string>();
      string typeName = dataSource.GetTypeName();
      if (typeName == "DbDataSource" || typeName == "OdbcDataSource" || typeName == "OleDBDataSource" || typeName == "SqlDBDataSource")
      {
        // The command runs with CloseConnection, so disposing the reader also closes its
        // connection. If OpenReader returns null, GetReaderFields returns an empty list.
        using (IDataReader reader = SectionReportFieldsHelper.OpenReader(report, credentials?.UserName, credentials?.Password))
          return SectionReportFieldsHelper.GetReaderFields(reader);
      }
      if (dataSource.GetTypeName() == "ListDataSource")
        return SectionReportFieldsHelper.GetReaderFields(dataSource.ListDataReader);
      object component = dataSource.Component;
      switch (component)
      {
        case IDataReader componentReader:
          return SectionReportFieldsHelper.GetReaderFields(componentReader);
        case DataTable dataTable:
          return SectionReportFieldsHelper.GetTableColumns(dataTable);
        case DataSet dataSet:
          // If DataMember names no table in the set, the Tables indexer gives null and the result
          // is an empty list.
          return dataSet.Tables[report.DataMember] is DataTable table ? SectionReportFieldsHelper.GetTableColumns(table) : (IList<string>) new List<string>();
        case DataView dataView:
          return SectionReportFieldsHelper.GetTableColumns(dataView.Table);
        default:
          return (IList<string>) new List<string>();
      }
    }

    private static IList<string> GetTableColumns(DataTable dataTable)
    {
      return dataTable.Columns.OfType<DataColumn>().Select<DataColumn, string>((Func<DataColumn, string>) (column => column.ColumnName)).Distinct<string>().ToList<string>();
    }

    private static IDataReader OpenReader(
      SectionReportWrapper report,
      string userid,
      string password)
    {
      DataSource dataSource = report.DataSource;
      // With neither a connection string nor SQL there is nothing to run, so no reader is
      // returned.
      if (string.IsNullOrEmpty(dataSource.DbConnectionString) && string.IsNullOrEmpty(dataSource.DbSql))
        return (IDataReader) null;
      IDbConnection dbConnection = dataSource.CreateConnection();
      if (dbConnection != null)
      {
        dbConnection.ConnectionString = dataSource.SetCredentials(userid, password);
        // For the EXCEL provider, the key is appended only when the connection string does not
        // already contain the text "key".
        if (dataSource.DbProviderName == "EXCEL" && !dbConnection.ConnectionString.Contains("key"))
          dbConnection.ConnectionString += ";key=" + LicenseKey;
        // If the connection type exposes a ResourceLocator property, it gets a function. That
        // function resolves a file name to a stream, as a data file, through the report's resource
        // locator.
        PropertyInfo property = dbConnection.GetType().GetProperty("ResourceLocator");
        if (property != (PropertyInfo) null)
          property.SetValue((object) dbConnection, (object) (Func<string, Stream>) (x => report.ResourceLocator.GetResource(new ResourceInfo(x, ResourceType.DataFile)).Value));
        dbConnection.Open();
      }
      string commandText = dataSource.CommandText;
      // When any parameter is marked QueryCreated, the raw DbSql is expanded and used in place of
      // CommandText.
      if (report.Parameters.Any<ParameterWrapper>((Func<ParameterWrapper, bool>) (p => p.QueryCreated)))
        commandText = SectionReportFieldsHelper.ProcessQueryString(dataSource.DbSql, report.Parameters, report.Culture);
      if (dbConnection == null)
        return (IDataReader) null;
      IDbCommand command = dbConnection.CreateCommand();
      command.CommandText = commandText;
      return command.ExecuteReader(CommandBehavior.CloseConnection);
    }

    /// <summary>
    /// Replaces each &lt;%Key|text%&gt; token with the value of the parameter whose Key matches;
    /// any text after the pipe is dropped. For example, WHERE Id = &lt;%Id|Enter id%&gt; with Id
    /// value 5 becomes WHERE Id = 5. Every key in the query must exist among the parameters, and
    /// parameter keys must be unique.
    /// </summary>
    internal static string ProcessQueryString(
      string sql,
      IList<ParameterWrapper> parameters,
      CultureInfo culture)
    {
      Dictionary<string, ParameterWrapper> dictionary = parameters.ToDictionary<ParameterWrapper, string, ParameterWrapper>((Func<ParameterWrapper, string>) (p => p.Key), (Func<ParameterWrapper, ParameterWrapper>) (p => p));
      int start = 0;
      StringBuilder stringBuilder = new StringBuilder();
      string rest = sql;
      while (start != -1)
      {
        start = rest.IndexOf("<%");
        if (start != -1)
        {
          stringBuilder.Append(rest.Substring(0, start));
          rest = rest.Substring(start + 2);
          int end = rest.IndexOf("%>");
          // Two cases abort with an exception: an opening <% with no closing %>, and a token that
          // starts with a pipe and so has no key.
          if (end == -1)
            throw new Exception("Invalid query parameters");
          string token = rest.Substring(0, end);
          rest = rest.Substring(end + 2);
          int separator = token.IndexOf('|');
          if (separator == 0)
            throw new Exception("Invalid query parameters");
          if (separator == -1)
            separator = token.Length;
          string key = token.Substring(0, separator);
          ParameterWrapper parameterWrapper = dictionary[key];
          if (parameterWrapper != null)
          {
            // The value falls back from Value to DefaultValue to an empty string, and an empty
            // Boolean becomes false.
            string value = parameterWrapper.Value ?? parameterWrapper.DefaultValue ?? string.Empty;
            if (parameterWrapper.Type == SectionReportModel.Parameter.DataType.Boolean && string.IsNullOrEmpty(value))
              value = "false";
            if (parameterWrapper.Type == SectionReportModel.Parameter.DataType.Date && !string.IsNullOrEmpty(value))
            {
              try
              {
                // Dates are parsed with the report culture, or the current culture when none is
                // set, and rewritten as yyyy-MM-dd HH:mm:ss. A value that fails to parse is
                // inserted unchanged.
                value = DateTime.Parse(value, culture ?? CultureInfo.CurrentCulture).ToString("yyyy-MM-dd HH:mm:ss");
              }
              catch
              {
              }
            }
            stringBuilder.Append(value);
          }
        }
      }
      stringBuilder.Append(rest);
      return stringBuilder.ToString();
    }

    private static List<string> GetReaderFields(IDataReader dataReader)
    {
      List<string> stringList = new List<string>();
      if (dataReader == null)
        return stringList;
      int fieldCount = dataReader.FieldCount;
      int fieldIndex;
      DataTable schemaTable = dataReader.GetSchemaTable();
      int nameColumn = -1;
      // Schema names are used only when the schema table has a row for every field and also has a
      // ColumnName column. Otherwise the names are generated as Field0, Field1 and so on. In both
      // cases a name already in the list is skipped.
      if (schemaTable != null && schemaTable.Rows.Count >= fieldCount)
        nameColumn = schemaTable.Columns.IndexOf("ColumnName");
      for (fieldIndex = 0; fieldIndex < fieldCount; ++fieldIndex)
      {
        if (schemaTable != null && nameColumn != -1)
        {
          string name = schemaTable.Rows[fieldIndex][nameColumn].ToString();
          if (stringList.IndexOf(name) == -1)
            stringList.Add(name);
        }
        else
        {
          string name = "Field" + fieldIndex.ToString();
          if (stringList.IndexOf(name) == -1)
            stringList.Add(name);
        }
      }
      return stringList;
    }
  }
}

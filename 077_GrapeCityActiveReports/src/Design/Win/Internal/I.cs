/*
 * Builds the field lists shown in a FieldExplorerPanel from CSV, JSON and report data sources.
 * Each factory gives the panel a deferred function, so the data source is opened and its columns
 * read only when that function is called, and every call opens and disposes its own source. The
 * report path goes through ReportFieldReader, which picks a reader, table or live connection by
 * data source type and can substitute report parameters into the SQL first. Results come back as
 * FieldItem trees, nested one level only for CSV.
 */
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    static class CsvFieldSourceFactory
    {
        public static FieldExplorerPanel Create(DataSourceDefinition definition, ResourceLocator resourceLocator, Control owner) => new FieldExplorerPanel(owner, GetFieldsFn(definition, resourceLocator));

        static Func<List<FieldItem>> GetFieldsFn(DataSourceDefinition definition, ResourceLocator resourceLocator)
        {
            // The locator and connection string are copied now, so later edits to the definition
            // do not change what the returned function reads.
            var locator = resourceLocator;
            var connectionStr = definition.CsvConnectionString;
            return () =>
            {
                using (var source = new CsvDataSource() {ConnectionString = connectionStr})
                {
                    source.MoveFirst(locator);
                    var columns = source.GetColumns();
                    // A null or empty column list throws instead of producing an empty document
                    // node.
                    if (columns == null || columns.Count == 0)
                        throw new Exception(string.Format(CommonResources.InvalidExpressionInConnectionString));
                    // All columns hang under a single Document node, so the returned list always
                    // holds exactly one top-level item.
                    var node = new FieldItem()
                    {
                        Name = CommonResources.ReportExplorerXmlDocument,
                        Type = FieldInfoType.Document,
                    };
                    node.Children.AddRange(columns.Select(h=> new FieldItem()
                    {
                        Name = h,
                        DataField = h,
                    }));
                    return new List<FieldItem>(1) {node};
                }
            };
        }
    }

    static class ReportFieldSourceFactory
    {
        public static FieldExplorerPanel CreateInstance(SectionReportWrapper2 report, Control owner, CredentialsService credentialsService) => new FieldExplorerPanel(owner, GetFieldsFn(report, owner, credentialsService));
        static Func<List<FieldItem>> GetFieldsFn(SectionReportWrapper2 report, Control owner, CredentialsService credentialsService) => () =>
        {
            // Checked before locking because locking on a null reference throws, and checked again
            // inside in case Component was cleared while waiting for the lock.
            if (report.Component == null)
                return null;
            lock (report.Component)
            {
                if (report.Component == null)
                    return null;
                Credentials2? credentials = null;
                // Credentials are resolved only when the data source asks for them and a
                // credentials service exists; otherwise null goes to the reader and the connection
                // string is used without a user name or password.
                if (report.DataSource != null && report.DataSource.CredentialsMode != CredentialsMode.NoCredentials)
                    if (credentialsService != null)
                    {
                        // Falls back to a fresh ReportDataSourceService when the designer site
                        // offers none.
                        var dataSourceService = report.Component.Site.GetService(typeof(IDataSourceService)) as IDataSourceService ?? new ReportDataSourceService(new ServiceContainer());
                        credentials = credentialsService.ResolveCredentials(report.DataSource.DbConnectionString, report.DataSource.DbProviderName,
                            report.DataSource.CredentialsMode, owner, dataSourceService);
                    }

                var fieldNames = ReportFieldReader.GetFields(report, credentials);
                ValidateFields(fieldNames);
                return fieldNames.Select(d => new FieldItem()
                {
                    Name = d,
                    DataField = d,
                }).ToList();
            }
        };

        static void ValidateFields(IList<string> fieldNames)
        {
            if (fieldNames.Count > 0)
            {
                // Names are grouped with default string equality, so matching is case-sensitive;
                // for A, B, A, B, C the message lists "A, B".
                var duplicates = fieldNames.GroupBy(d => d).Where((Func<IGrouping<string, string>, bool>) (e => e.Count() > 1) ).Select((Func<IGrouping<string, string>, string>) (f => f.Key) ).ToList();
                if (duplicates.Count > 0)
                {
                    var fields = string.Join(", ", duplicates);
                    throw new DuplicateFieldException(string.Format(CommonResources.DuplicatedFieldsError, fields));
                }
            }
        }
    }

    static class JsonFieldSourceFactory
    {
        public static FieldExplorerPanel Create(DataSourceDefinition definition, ResourceLocator resourceLocator, Control owner) => new FieldExplorerPanel(owner, GetFieldsFn(definition, resourceLocator));

        static Func<List<FieldItem>> GetFieldsFn(DataSourceDefinition definition, ResourceLocator resourceLocator)
        {
            // Connection string and JsonPath are captured here, as in the CSV factory.
            var locator = resourceLocator;
            var connectionStr = definition.JsonConnectionString;
            var jsonPath = definition.JsonPath;
            return () =>
            {
                using (var source = new JsonDataSource() {ConnectionString = connectionStr, JsonPath = jsonPath})
                {
                    source.MoveFirst(locator);
                    // An empty column set is reported with the JsonPath in the message.
                    if (source.GetColumns().Count == 0)
                        throw new Exception(string.Format(CommonResources.RecordsetPatternIncorrect, source.JsonPath));
                    // Unlike CSV, JSON columns are returned as a flat list with no Document node.
                    return source.GetColumns().Select(column => new FieldItem() {Name = column, DataField = column}).ToList();
                }
            };
        }
    }


    /// <summary>
    /// One node in the field explorer tree; Children is created with the object and is never null,
    /// and leaf fields simply leave it empty.
    /// </summary>
    class FieldItem
    {
        public string Name { get; set; }
        public string DataField { get; set; }
        public FieldInfoType Type { get; set; }

        public List<FieldItem> Children { get; } = new List<FieldItem>();
    }

    static class ReportFieldReader
    {
        private const string LicenseKey = "YOUR_LICENSE_KEY";

        public static IList<string> GetFields(SectionReportWrapper2 report, Credentials2? credentials)
        {
            DataSourceDefinition dataSource = report.DataSource;
            if (dataSource == null)
                return new List<string>();
            System.Data.IDataReader reader;
            // Database kinds open a live connection, list sources use their own reader, and
            // anything else is matched on the runtime type of Component.
            switch (dataSource.GetTypeName())
            {
                case "DbDataSource" or "OdbcDataSource" or "OleDBDataSource" or "SqlDBDataSource":
                    reader = OpenReader(report, credentials?.UserName, credentials?.Password);
                    try
                    {
                        return GetReaderFields(reader);
                    }
                    finally
                    {
                        // The reader is disposed even when reading the schema throws; OpenReader
                        // may return null, hence the null check.
                        reader?.Dispose();
                    }
                case "ListDataSource":
                    return GetReaderFields(dataSource.ListDataReader);
                default:
                    return dataSource.Component switch
                    {
                        System.Data.IDataReader j => GetReaderFields(j),
                        System.Data.DataTable d => GetTableColumns(d),
                        System.Data.DataSet f => f.Tables[report.DataMember] is System.Data.DataTable t ? GetTableColumns(t) : new List<string>(),
                        System.Data.DataView k => GetTableColumns(k.Table),
                        _ => new List<string>()
                    };
            }
        }

        /// <summary>
        /// Distinct removes repeated column names.
        /// </summary>
        static IList<string> GetTableColumns(System.Data.DataTable table) =>
            table.Columns.OfType<System.Data.DataColumn>().Select(b => b.ColumnName).Distinct().ToList();

        static System.Data.IDataReader OpenReader(SectionReportWrapper2 report, string userName, string password)
        {
            var dataSource = report.DataSource;
            // Nothing is opened unless a connection string or SQL text is present; otherwise null
            // is returned and the caller gets an empty field list.
            if (!string.IsNullOrEmpty(dataSource.DbConnectionString) || !string.IsNullOrEmpty(dataSource.DbSql))
            {
                var conn = dataSource.CreateConnection();
                if (conn != null)
                {
                    // SetCredentials returns the connection string with the resolved user name and
                    // password applied.
                    conn.ConnectionString = dataSource.SetCredentials(userName, password);
                    if (dataSource.DbProviderName == "EXCEL" && !conn.ConnectionString.Contains("key")) // do not add license key if it's already in the connection string
                        conn.ConnectionString += ";key=" + LicenseKey;

                    // Connections that expose a ResourceLocator property through reflection get a
                    // function that loads data files through the report's own locator, so relative
                    // file resources resolve before Open is called.
                    var locatorProperty = conn.GetType().GetProperty("ResourceLocator");
                    if (locatorProperty != null) {
                        System.Func<string, System.IO.Stream> getResourceDataStream =
                            (resourceName) => report.ResourceLocator.GetResource(new ResourceInfo(resourceName, ResourceType.DataFile)).Value;
                        locatorProperty.SetValue(conn, getResourceDataStream);
                    }
                    conn.Open();
                }
                string statement = dataSource.CommandText;
                // If any report parameter was created from the query, the raw DbSql has its
                // parameter tokens substituted; otherwise CommandText is run as is.
                if (report.Parameters.Any(d => d.QueryCreated))
                    statement = ProcessQueryString(dataSource.DbSql, report.Parameters);
                // A null connection yields a null reader, which GetReaderFields turns into an
                // empty list.
                if (conn == null)
                    return null;
                System.Data.IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = statement;
                return cmd.ExecuteReader();
            }
            return null;
        }

        /// <summary>
        /// Replaces each &lt;%Name|default%&gt; token with the value of the report parameter whose
        /// Key is Name. For example, "WHERE Id=&lt;%Id%&gt;" with parameter Id valued 5 becomes
        /// "WHERE Id=5". Text after the pipe is only split off; the fallback used is the
        /// parameter's DefaultValue.
        /// </summary>
        internal static string ProcessQueryString(string query, IList<ReportParameter2> parameters)
        {
            // ToDictionary throws if two parameters share a Key.
            var qparams =
                parameters.ToDictionary(n => n.Key, o => o);

            var position = 0;
            var sb = new System.Text.StringBuilder();
            var remainingStr = query;
            while (position != -1)
            {
                // Each pass copies the text before the next "<%", then removes the token itself
                // from remainingStr.
                position = remainingStr.IndexOf("<%");
                if (position == -1)
                    break;
                sb.Append(remainingStr.Substring(0, position));
                remainingStr = remainingStr.Substring(position + 2);

                int end = remainingStr.IndexOf("%>");
                // An opening "<%" without a closing "%>" makes the whole query invalid.
                if (end == -1)
                    throw new Exception("Invalid query parameters");

                string paramText = remainingStr.Substring(0, end);
                remainingStr = remainingStr.Substring(end + 2);
                string paramName = null;
                // A token that starts with the pipe has no name and is rejected; without a pipe
                // the whole token is the name.
                int defPosition = paramText.IndexOf('|');
                if (defPosition == 0)
                    throw new Exception("Invalid query parameters");
                if (defPosition == -1)
                    defPosition = paramText.Length;
                paramName = paramText.Substring(0, defPosition);

                qparams.TryGetValue(paramName, out var param);
                // Tokens whose name matches no parameter are removed with nothing put in their
                // place.
                if (param != null)
                {
                    // Value wins over DefaultValue, and an empty string is inserted when both are
                    // null.
                    var value = param.Value ?? param.DefaultValue ?? string.Empty;
                    if (param.Type == GrapeCity.ActiveReports.SectionReportModel.Parameter.DataType.Date
                        && !string.IsNullOrEmpty(value))
                    {
                        try
                        {
                            // Date parameters are rewritten in a fixed sortable form; text that
                            // fails to parse is left unchanged.
                            value = DateTime.Parse(value).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        catch
                        {
                        }
                    }

                    sb.Append(value);
                }
            }

            // Text after the last token is appended, so a query with no tokens comes back
            // unchanged.
            sb.Append(remainingStr);
            return sb.ToString();
        }

        static List<string> GetReaderFields(System.Data.IDataReader reader)
        {
            var result = new List<string>();
            if (reader == null)
                return result;
            var fieldCount = reader.FieldCount;
            System.Data.DataTable schemaTable = reader.GetSchemaTable();
            int columnIndex = -1;
            // Schema names are used only when the schema table has a row for every field and a
            // ColumnName column.
            if (schemaTable != null && schemaTable.Rows.Count >= fieldCount)
                columnIndex = schemaTable.Columns.IndexOf("ColumnName");

            for (int i = 0; i < fieldCount; i++)
            {
                if (schemaTable != null && columnIndex != -1)
                {
                    var fieldName = schemaTable.Rows[i][columnIndex].ToString();
                    // A repeated name is kept once, so the list can be shorter than FieldCount.
                    if (result.IndexOf(fieldName) == -1)
                        result.Add(fieldName);
                }
                else
                {
                    // Without usable schema names, fields are numbered from zero, e.g. three
                    // fields give Field0, Field1, Field2.
                    var fieldName = "Field" + i.ToString();
                    if (result.IndexOf(fieldName) == -1)
                        result.Add(fieldName);
                }
            }

            return result;
        }
    }
}

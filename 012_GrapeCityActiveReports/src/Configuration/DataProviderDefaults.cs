/*
 * Builds the provider registry that configuration starts from, mapping each provider key to a
 * DataProviderInfo that holds a factory type name, a caption, a query-designer flag and adapter
 * and schema-provider type names. For every entry except TESTING, the flag and the two type names
 * come from DataProviderUtils. GetDefaultDataProviders yields the base set, and
 * GetDefaultAndAdditionalDataProviders extends a fresh copy of it with four more database and
 * spreadsheet providers. DataProvidersConfigurationHandler starts from the base set and uses it to
 * tell built-in names from custom ones.
 */
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using System.Collections.Generic;
using static GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources;

namespace GrapeCity.ActiveReports.Configuration
{
    internal static class DataProviderDefaults
    {
        /// <summary>
        /// Provider keys used as dictionary keys and as switch labels in DataProviderUtils. The
        /// dictionaries built here ignore case, so a lookup with "sql" finds the SQL entry.
        /// </summary>
        internal const string OdbcProviderName = "ODBC";
        internal const string SqlProviderName = "SQL";
        internal const string ObjectProviderName = "OBJECT";
        internal const string DataSetProviderName = "DATASET";
        internal const string OleDbProviderName = "OLEDB";
        internal const string TestingProviderName = "TESTING";
        internal const string XmlProviderName = "XML";
        internal const string JsonProviderName = "JSON";
        internal const string CsvProviderName = "CSV";
        internal const string ExcelProviderName = "EXCEL";
        internal const string MySqlProviderName = "MYSQL";
        internal const string PgProviderName = "POSTGRESQL";
        internal const string SqliteProviderName = "SQLITE";
        /// <summary>
        /// MSSQLITE and ORACLE get no entry in either dictionary below, but DataProviderUtils still
        /// gives them schema providers, and ORACLE is also flagged for the query designer.
        /// </summary>
        internal const string MsSqliteProviderName = "MSSQLITE";
        internal const string OracleProviderName = "ORACLE";
        /// <summary>
        /// Full System.Data assembly identity, which the SQL, OLEDB and ODBC factory type names
        /// below write out inline.
        /// </summary>
        internal const string SystemDataName = "System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

        /// <summary>
        /// Returns a new dictionary on each call, so callers can add or remove entries without
        /// affecting later calls. It holds nine entries: SQL, OLEDB, ODBC, TESTING, XML, JSON,
        /// DATASET, OBJECT and CSV. The three ADO.NET factories are named by strings, while the
        /// others use typeof(...).AssemblyQualifiedName, which ties them to types the compiler can
        /// see. TESTING uses a fixed "Testing" caption, no query designer and null adapter and
        /// schema names. Every other entry passes a null current value to the Resolve helpers, so
        /// it gets their defaults.
        /// </summary>
        internal static Dictionary<string, DataProviderInfo> GetDefaultDataProviders() => new Dictionary<string, DataProviderInfo>(System.StringComparer.InvariantCultureIgnoreCase)
        {
            [SqlProviderName] = new DataProviderInfo(SqlProviderName, "System.Data.SqlClient.SqlClientFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            SqlDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(SqlProviderName), DataProviderUtils.ResolveAdapterAssemblyName(SqlProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(SqlProviderName, null), false),
            [OleDbProviderName] = new DataProviderInfo(OleDbProviderName, "System.Data.OleDb.OleDbFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            OleDbDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(OleDbProviderName), DataProviderUtils.ResolveAdapterAssemblyName(OleDbProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(OleDbProviderName, null), false),
            [OdbcProviderName] = new DataProviderInfo(OdbcProviderName, "System.Data.Odbc.OdbcFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            OdbcDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(OdbcProviderName), DataProviderUtils.ResolveAdapterAssemblyName(OdbcProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(OdbcProviderName, null), false),
            [TestingProviderName] = new DataProviderInfo(TestingProviderName, typeof(GrapeCity.BI.Data.DataProviders.Testing.TestingDataProviderFactory).AssemblyQualifiedName, "Testing", false, (string)null, (string)null, false),
            [XmlProviderName] = new DataProviderInfo(XmlProviderName, typeof(GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderFactory).AssemblyQualifiedName,
            XmlDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(XmlProviderName), DataProviderUtils.ResolveAdapterAssemblyName(XmlProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(XmlProviderName, null), false),
            [JsonProviderName] = new DataProviderInfo(JsonProviderName, typeof(GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderFactory).AssemblyQualifiedName,
            JsonDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(JsonProviderName), DataProviderUtils.ResolveAdapterAssemblyName(JsonProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(JsonProviderName, null), false),
            [DataSetProviderName] = new DataProviderInfo(DataSetProviderName, typeof(GrapeCity.BI.Data.DataProviders.DataSet.DataSetDataProviderFactory).AssemblyQualifiedName,
            DatasetDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(DataSetProviderName), DataProviderUtils.ResolveAdapterAssemblyName(DataSetProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(DataSetProviderName, null), false),
            [ObjectProviderName] = new DataProviderInfo(ObjectProviderName, typeof(GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectDataProviderFactory).AssemblyQualifiedName,
            ObjectDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(ObjectProviderName), DataProviderUtils.ResolveAdapterAssemblyName(ObjectProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(ObjectProviderName, null), false),
            [CsvProviderName] = new DataProviderInfo(CsvProviderName, typeof(GrapeCity.BI.Data.DataProviders.Csv.CsvDataProviderFactory).AssemblyQualifiedName,
            CsvDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(CsvProviderName), DataProviderUtils.ResolveAdapterAssemblyName(CsvProviderName, null),
            DataProviderUtils.ResolveSchemaProviderAssemblyName(CsvProviderName, null), false)
        };
        /// <summary>
        /// Starts from the nine defaults and appends EXCEL, MYSQL, POSTGRESQL and SQLITE, giving 13
        /// entries. Dictionary.Add throws on an existing key, which is safe here because none of
        /// these four keys is among the defaults.
        /// </summary>
        internal static Dictionary<string, DataProviderInfo> GetDefaultAndAdditionalDataProviders()
        {
            // Joined only into the Excel factory's assembly name below, ahead of
            // ".ActiveReports.Core.DataProviders.Excel".
            var dataAssemblyName = "SOLDENIX";
            var d = GetDefaultDataProviders();

            d.Add(ExcelProviderName, new DataProviderInfo(ExcelProviderName, "GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, " + dataAssemblyName + ".ActiveReports.Core.DataProviders.Excel",
                ExcelDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(ExcelProviderName), DataProviderUtils.ResolveAdapterAssemblyName(ExcelProviderName, null),
                DataProviderUtils.ResolveSchemaProviderAssemblyName(ExcelProviderName, null), false));
            // These factory types are named by plain strings, so the compiler does not check them.
            // A missing assembly only shows up when something later resolves the type name.
            d.Add(MySqlProviderName, new DataProviderInfo(MySqlProviderName, "MySqlConnector.MySqlConnectorFactory, MySqlConnector",
                MySqlDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(MySqlProviderName), DataProviderUtils.ResolveAdapterAssemblyName(MySqlProviderName, null),
                DataProviderUtils.ResolveSchemaProviderAssemblyName(MySqlProviderName, null), false));
            d.Add(PgProviderName, new DataProviderInfo(PgProviderName, "Npgsql.NpgsqlFactory, Npgsql",
                PgDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(PgProviderName), DataProviderUtils.ResolveAdapterAssemblyName(PgProviderName, null),
                DataProviderUtils.ResolveSchemaProviderAssemblyName(PgProviderName, null), false));
            d.Add(SqliteProviderName, new DataProviderInfo(SqliteProviderName, "System.Data.SQLite.SQLiteFactory, System.Data.SQLite",
                SqliteDataProviderCaption, DataProviderUtils.IsQueryDesignerSupported(SqliteProviderName), DataProviderUtils.ResolveAdapterAssemblyName(SqliteProviderName, null),
                DataProviderUtils.ResolveSchemaProviderAssemblyName(SqliteProviderName, null), false));

            // Each value's captions come from the statically imported resources, and its flags
            // come from DataProviderUtils, computed once when this dictionary is built.
            return d;
        }
    }
}

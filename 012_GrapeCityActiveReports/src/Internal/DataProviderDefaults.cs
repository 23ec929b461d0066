/*
 * Supplies the built-in provider tables used by configuration. The string constants are provider
 * invariant names, and both tables key on them without regard to case. GetDefaultDataProviders
 * creates a new dictionary with nine entries on every call. GetDefaultAndAdditionalDataProviders
 * adds four more to such a fresh copy, so changing a returned table affects no other caller. Each
 * entry asks DataProviderResolver for its query designer flag, adapter type and schema provider
 * type while the table is built. Every entry is marked non-custom, so its factory type string is
 * returned exactly as written.
 */
using ARCommonResources = GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class DataProviderDefaults
	{
		/// <summary>
		/// Invariant names are upper case. The schema provider switch in DataProviderResolver
		/// matches them exactly, while the dictionaries and IsQueryDesignerSupported ignore case.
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
		/// MSSQLITE and ORACLE appear in neither table here. DataProviderResolver still maps both
		/// to schema providers, and gives ORACLE query designer support as well.
		/// </summary>
		internal const string MsSqliteProviderName = "MSSQLITE";

		internal const string OracleProviderName = "ORACLE";

		internal const string SystemDataName = "System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

		/// <summary>
		/// Nine entries result. Traced through DataProviderResolver, SQL, OLEDB, XML, JSON and CSV
		/// get query designer support, while ODBC, DATASET, OBJECT and the hard-coded TESTING entry
		/// do not. Only SQL, OLEDB and XML get a schema provider type. Adapter names are asked of
		/// DefaultDataProvidersFactory on each call and are null where GetAdapter returns null;
		/// TESTING passes null directly.
		/// </summary>
		internal static Dictionary<string, Configuration.DataProviderInfo> GetDefaultDataProviders()
		{
			// The comparer lets a lookup such as "sql" find the SQL entry.
			return new Dictionary<string, Configuration.DataProviderInfo>(System.StringComparer.InvariantCultureIgnoreCase)
			{
				{
					SqlProviderName,
					new Configuration.DataProviderInfo(SqlProviderName, "System.Data.SqlClient.SqlClientFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", ARCommonResources.SqlDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(SqlProviderName), DataProviderResolver.ResolveAdapterAssemblyName(SqlProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(SqlProviderName, null), false)
				},
				{
					OleDbProviderName,
					new Configuration.DataProviderInfo(OleDbProviderName, "System.Data.OleDb.OleDbFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", ARCommonResources.OleDbDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(OleDbProviderName), DataProviderResolver.ResolveAdapterAssemblyName(OleDbProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(OleDbProviderName, null), false)
				},
				{
					OdbcProviderName,
					new Configuration.DataProviderInfo(OdbcProviderName, "System.Data.Odbc.OdbcFactory, System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", ARCommonResources.OdbcDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(OdbcProviderName), DataProviderResolver.ResolveAdapterAssemblyName(OdbcProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(OdbcProviderName, null), false)
				},
				{
					TestingProviderName,
					new Configuration.DataProviderInfo(TestingProviderName, typeof(GrapeCity.BI.Data.DataProviders.Testing.TestingDataProviderFactory).AssemblyQualifiedName, "Testing", false, null, null, false)
				},
				{
					XmlProviderName,
					new Configuration.DataProviderInfo(XmlProviderName, typeof(GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderFactory).AssemblyQualifiedName, ARCommonResources.XmlDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(XmlProviderName), DataProviderResolver.ResolveAdapterAssemblyName(XmlProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(XmlProviderName, null), false)
				},
				{
					JsonProviderName,
					new Configuration.DataProviderInfo(JsonProviderName, typeof(GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderFactory).AssemblyQualifiedName, ARCommonResources.JsonDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(JsonProviderName), DataProviderResolver.ResolveAdapterAssemblyName(JsonProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(JsonProviderName, null), false)
				},
				{
					DataSetProviderName,
					new Configuration.DataProviderInfo(DataSetProviderName, typeof(GrapeCity.BI.Data.DataProviders.DataSet.DataSetDataProviderFactory).AssemblyQualifiedName, ARCommonResources.DatasetDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(DataSetProviderName), DataProviderResolver.ResolveAdapterAssemblyName(DataSetProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(DataSetProviderName, null), false)
				},
				{
					ObjectProviderName,
					new Configuration.DataProviderInfo(ObjectProviderName, typeof(GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectDataProviderFactory).AssemblyQualifiedName, ARCommonResources.ObjectDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(ObjectProviderName), DataProviderResolver.ResolveAdapterAssemblyName(ObjectProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(ObjectProviderName, null), false)
				},
				{
					CsvProviderName,
					new Configuration.DataProviderInfo(CsvProviderName, typeof(GrapeCity.BI.Data.DataProviders.Csv.CsvDataProviderFactory).AssemblyQualifiedName, ARCommonResources.CsvDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(CsvProviderName), DataProviderResolver.ResolveAdapterAssemblyName(CsvProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(CsvProviderName, null), false)
				}
			};
		}

		/// <summary>
		/// Starts from a fresh copy of the nine defaults and adds EXCEL, MYSQL, POSTGRESQL and
		/// SQLITE, giving thirteen entries. Each of the four gets query designer support and a
		/// schema provider type from DataProviderResolver.
		/// </summary>
		internal static Dictionary<string, Configuration.DataProviderInfo> GetDefaultAndAdditionalDataProviders()
		{
			// The assembly name prefix is built at run time; for example it yields
			// "SOLDENIX.ActiveReports.Core.DataProviders.Excel".
			var core = "SOLDENIX";
			var result = GetDefaultDataProviders();
			// Dictionary.Add throws on an existing key; none of the four added names is among the
			// defaults, so these calls do not collide.
			result.Add(ExcelProviderName, new Configuration.DataProviderInfo(ExcelProviderName, "GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelDataProviderFactory, " + core + ".ActiveReports.Core.DataProviders.Excel", ARCommonResources.ExcelDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(ExcelProviderName), DataProviderResolver.ResolveAdapterAssemblyName(ExcelProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(ExcelProviderName, null), false));
			// Third-party factory names are stored as plain strings, so no assembly is loaded or
			// checked here for these type names.
			result.Add(MySqlProviderName, new Configuration.DataProviderInfo(MySqlProviderName, "MySqlConnector.MySqlConnectorFactory, MySqlConnector", ARCommonResources.MySqlDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(MySqlProviderName), DataProviderResolver.ResolveAdapterAssemblyName(MySqlProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(MySqlProviderName, null), false));
			result.Add(PgProviderName, new Configuration.DataProviderInfo(PgProviderName, "Npgsql.NpgsqlFactory, Npgsql", ARCommonResources.PgDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(PgProviderName), DataProviderResolver.ResolveAdapterAssemblyName(PgProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(PgProviderName, null), false));
			result.Add(SqliteProviderName, new Configuration.DataProviderInfo(SqliteProviderName, "System.Data.SQLite.SQLiteFactory, System.Data.SQLite", ARCommonResources.SqliteDataProviderCaption, DataProviderResolver.IsQueryDesignerSupported(SqliteProviderName), DataProviderResolver.ResolveAdapterAssemblyName(SqliteProviderName, null), DataProviderResolver.ResolveSchemaProviderAssemblyName(SqliteProviderName, null), false));

			return result;
		}
	}
}

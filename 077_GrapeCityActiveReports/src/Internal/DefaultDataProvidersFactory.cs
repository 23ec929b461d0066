/*
 * Fills a data providers factory with the built-in provider names, each paired with a provider
 * factory and a connection adapter. The constructor registers them on itself, and the shared
 * Instance is built that way. RegisterAll can also fill any other DataProvidersFactory passed to
 * it.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Testing;
using GrapeCity.BI.Data.DataProviders.Xml;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
namespace GrapeCity.ActiveReports.Internal
{
	internal class DefaultDataProvidersFactory : DataProvidersFactory
	{
		public DefaultDataProvidersFactory()
		{
			RegisterAll(this);
		}
		internal static void RegisterAll(DataProvidersFactory a)
		{
			a.Register("CSV", CsvDataProviderFactory.Instance, CsvConnectionAdapter.Instance);
			a.Register("JSON", JsonDataProviderFactory.Instance, JsonConnectionAdapter.Instance);
			a.Register("XML", XmlDataProviderFactory.Instance, XmlDbConnectionAdapter.Instance);
			a.Register("OBJECT", ObjectDataProviderFactory.Instance, DefaultDbConnectionAdapter.Instance);
			a.Register("DATASET", DataSetDataProviderFactory.Instance, DefaultDbConnectionAdapter.Instance);
			// TESTING has no adapter. EXCEL and the five names after OLEDB pass a null factory and
			// supply only an adapter.
			a.Register("TESTING", TestingDataProviderFactory.Instance, null);
			a.Register("EXCEL", null, ExcelConnectionAdapter.Instance);
			a.Register("SQL", GetSqlFactory(), SqlServerDbAdapter.Instance);
			a.Register("ODBC", GetOdbcFactory(), OdbcConnectionAdapter.Instance);
			a.Register("OLEDB", GetOleDbFactory(), OleDbConnectionAdapter.Instance);
			a.Register("SQLITE", null, OleDbAdapter.Instance);
			a.Register("MSSQLITE", null, OleDbAdapter.Instance);
			a.Register("ORACLE", null, OracleDbAdapter.Instance);
			a.Register("POSTGRESQL", null, MySqlDbAdapter.Instance);
			a.Register("MYSQL", null, MySqlParameterAdapter.Instance);
		}
		/// <summary>
		/// NoInlining keeps the SqlClient type reference inside this helper. Its assembly is
		/// therefore resolved when this method is JIT-compiled, not when RegisterAll is. The ODBC
		/// and OLE DB helpers below work the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Data.Common.DbProviderFactory GetSqlFactory()
		{
			return System.Data.SqlClient.SqlClientFactory.Instance;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Data.Common.DbProviderFactory GetOdbcFactory()
		{
			return System.Data.Odbc.OdbcFactory.Instance;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static System.Data.Common.DbProviderFactory GetOleDbFactory()
		{
			return System.Data.OleDb.OleDbFactory.Instance;
		}
		/// <summary>
		/// Built by the static initializer, which runs RegisterAll through the constructor.
		/// </summary>
		public static IDataProvidersFactory Instance = new DefaultDataProvidersFactory();
	}
}

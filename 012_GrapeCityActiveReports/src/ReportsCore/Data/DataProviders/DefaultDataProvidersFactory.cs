/*
 * Fills a provider registry with the built-in data sources, each under an upper-case name, pairing
 * a provider factory with a connection adapter. The file and in-memory sources (CSV, JSON, XML,
 * object, dataset) supply their own factory. The database entries pass null as the factory and
 * register only an adapter, which adjusts connection strings, credentials and parameters. The
 * shared Instance runs this registration from its constructor when the type is initialized.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Testing;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	internal class DefaultDataProvidersFactory : DataProvidersFactory
	{
		/// <summary>
		/// Every new DefaultDataProvidersFactory registers all entries again, so this static
		/// Instance is the one normally shared.
		/// </summary>
		static public IDataProvidersFactory Instance = new DefaultDataProvidersFactory();

		public DefaultDataProvidersFactory()
		{
			RegisterAll(this);
		}

		/// <see cref="DataProvidersFactory.RegisterAll" />
		static internal void RegisterAll(DataProvidersFactory factory)
		{
			factory.Register("CSV", CsvDataProviderFactory.Instance, CsvDbConnectionAdapter.Instance);
			factory.Register("JSON", JsonDataProviderFactory.Instance, JsonDbConnectionAdapter.Instance);
			factory.Register("XML", XmlDataProviderFactory.Instance, XmlDbConnectionAdapter.Instance);
			factory.Register("OBJECT", ObjectDataProviderFactory.Instance, TextDbConnectionAdapter.Instance);
			factory.Register("DATASET", DataSetDataProviderFactory.Instance, TextDbConnectionAdapter.Instance);
			// TESTING is registered with a factory and no adapter argument.
			factory.Register("TESTING", TestingDataProviderFactory.Instance);

			// From here on the factory argument is null, so these names contribute only their
			// adapter.
			factory.Register("EXCEL", null, ExcelDbConnectionAdapter.Instance);

#pragma warning disable 0618
			// Warning 0618, use of an obsolete member, is suppressed around this registration
			// only.
			factory.Register("SQL", null, SqlDbConnectionAdapter.Instance);
#pragma warning restore 0618
			factory.Register("ODBC", null, OdbcConnectionAdapter.Instance);
			factory.Register("OLEDB", null, OledbConnectionAdapter.Instance);
			// SQLITE and MSSQLITE share one adapter instance.
			factory.Register("SQLITE", null, Internal.OleDbAdapter.Instance);
			factory.Register("MSSQLITE", null, Internal.OleDbAdapter.Instance);
			factory.Register("ORACLE", null, Internal.OracleDbAdapter.Instance);
			factory.Register("POSTGRESQL", null, PostgresqlConnectionAdapter.Instance);
			factory.Register("MYSQL", null, MySqlConnectionAdapter.Instance);
		}
	}
}

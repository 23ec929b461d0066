/*
 * Builds query designer hosts for one data source. The constructor resolves the schema provider
 * and schema manager from a service provider, and fixes the SQL dialect from the data source's
 * provider name. Build hands each host a delegate that calls ObtainSchema. The first schema
 * fetched is cached in _schema and shared by every host this builder creates, so the data source
 * is queried for its schema only while no schema is cached.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.DataProvider;
using GrapeCity.ActiveReports.Design.Win.DataSchema;
using GrapeCity.ActiveReports.Design.Win.Designers.DataSet.SmartPanel.QueryDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.QueryDesigner.DataProvider;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using QueryDesigner.DataProvider;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    /// <summary>
    /// Obtains a query designer host on request. The query designer is needed each time a wizard is opened, therefore,
    /// this class is stateful.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class QueryDesignerHostBuilder
    {
        private readonly IParametersConverter _parametersConverter;
        private readonly DataSource _dataSource;
        private readonly CredentialInfo _credentials;
        private readonly SqlDialect _dialect;
        private readonly SchemaProvider _schemaProvider;
        /// <summary>
        /// Lazily filled by ObtainSchema. It stays null until the first successful fetch, and the
        /// cached schema is reused after that.
        /// </summary>
        private DataSchema _schema;
        private readonly SchemaManager _schemaManager;

        /// <summary>
        /// Uses default credentials and an empty service container, so the provider name given here
        /// alone decides the dialect.
        /// </summary>
        public QueryDesignerHostBuilder(
            string dataProvider,
            string connectionString)
            : this(CreateDataSource(dataProvider, connectionString), default)
        {
        }

        internal QueryDesignerHostBuilder(
            DataSource dataSource,
            CredentialInfo credentials,
            IServiceProvider? serviceProvider = null,
            IParametersConverter? parametersConverter = null,
            SchemaProvider? schemaProvider = null)
        {
            _dataSource = dataSource;
            _credentials = credentials;
            // Falls back to an empty container when no provider is given, so the GetService
            // lookups below still have something to query.
            serviceProvider = serviceProvider ?? new ServiceContainer();
            _parametersConverter = parametersConverter;
            _schemaProvider = schemaProvider ?? serviceProvider.GetService<SchemaProvider>();
            _schemaManager = serviceProvider.GetService<SchemaManager>();
            // Runs eagerly, so an unsupported or missing provider name makes construction throw
            // ArgumentException instead of failing later in Build.
            _dialect = DetermineSqlDialect(GetDataProvider(dataSource, serviceProvider));
        }

        public IQueryDesignerHost Build()
        {
            // The schema is passed as a delegate, so nothing is fetched until a host asks for it.
            return new QueryDesignerHost(
                () => DataSchemaMapper.MapDataSchema(ObtainSchema()),
                _dataSource,
                _credentials,
                _dialect,
                _schemaManager,
                _parametersConverter);
        }

        internal DataSchema ObtainSchema()
        {
            // If the provider returns null, nothing is cached and the next call asks the provider
            // again.
            _schema ??= _schemaProvider.GetSchema(_dataSource, _credentials);
            return _schema;
        }

        private static DataSource CreateDataSource(string dataProvider, string connectionString)
        {
            var connectionProperties =
                new ConnectionProperties
                {
                    DataProvider = dataProvider,
                    ConnectString = connectionString
                };
            return new DataSource { ConnectionProperties = connectionProperties };
        }

        internal static SqlDialect DetermineSqlDialect(string dataProvider)
        {
            // Matching ignores case: "PostgreSql" becomes "POSTGRESQL" and maps to PostgreSQL. An
            // empty string matches no case and throws.
            switch (dataProvider.ToUpperInvariant())
            {
                case "SQL":
                    return SqlDialect.MsSql;
                case "OLEDB":
                    return SqlDialect.OleDb;
                case "ORACLE":
                    return SqlDialect.Oracle;
                case "POSTGRESQL":
                    return SqlDialect.PostgreSQL;
                case "MYSQL":
                    return SqlDialect.MySQL;
                case "SQLITE":
                    return SqlDialect.SQLite;
                default:
                    throw new ArgumentException($"Data provider is not supported: {dataProvider}");
            }
        }

        private static string GetDataProvider(DataSource dataSource, IServiceProvider serviceProvider)
        {
            var connectionProperties = dataSource.GetConnectionProperties(serviceProvider);
            // Returning an empty string here leads DetermineSqlDialect to throw its "not
            // supported" ArgumentException.
            if (connectionProperties == null)
                return "";
            return connectionProperties.DataProvider;
        }
    }
}

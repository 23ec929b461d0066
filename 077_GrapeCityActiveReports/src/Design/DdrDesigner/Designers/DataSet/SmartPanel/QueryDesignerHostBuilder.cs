/*
 * Assembles a query designer host for a data source, working out the SQL dialect up front and
 * delaying the schema fetch until the host asks for it. The constructor resolves the data provider
 * through the service provider's resource locator and maps it to a dialect, so an unsupported or
 * missing provider fails at construction. Build hands the host a factory that gets the schema
 * through ObtainSchema and maps it to the host's schema model. ObtainSchema caches the schema in
 * the builder.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering.Resources;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using DataSourceCommonExtensions = GrapeCity.ActiveReports.PageReportModel.DataSourceCommonExtensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#pragma warning disable CA1001
    internal sealed class QueryDesignerHostBuilder
#pragma warning restore CA1001
    {
        private readonly IParametersConverter _parametersConverter;
        private readonly DataSource _dataSource;
        private readonly Credentials2 _credentials;
        private readonly SqlDialect _dialect;
        private readonly IDataSourceService _schemaProvider;
        private GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema _schema;

        /// <summary>
        /// Builds a data source from only a provider name and a connection string, with default
        /// credentials and default services.
        /// </summary>
        public QueryDesignerHostBuilder(string factoryClassName, string connectionString) :
            this(CreateDataSource(factoryClassName, connectionString), default(Credentials2)) { }

        internal QueryDesignerHostBuilder(
            DataSource dataSource,
            Credentials2 credentials,
            IServiceProvider serviceProvider = null,
            IParametersConverter converter = null,
            IDataSourceService schemaProvider = null)
        {
            _dataSource = dataSource;
            _credentials = credentials;
            // A container is created when none is given, because both the data source service and
            // the provider lookup need one.
            serviceProvider = serviceProvider ?? new ServiceContainer();
            _parametersConverter = converter;
            _schemaProvider = schemaProvider ?? new ReportDataSourceService(serviceProvider);
            _dialect = DetermineSqlDialect(GetDataProvider(dataSource, serviceProvider));
        }

        public IQueryDesignerHost Build()
        {
            // The lambda delays the schema request until the host invokes it, and each invocation
            // goes through ObtainSchema.
            return new QueryDesignerHost(() => DataSchemaMapper.MapDataSchema(ObtainSchema()), _dataSource,
                _credentials, _dialect, _schemaProvider, _parametersConverter);
        }

        internal DataSchema ObtainSchema()
        {
            // The first non-null schema is kept and reused by later calls. A null result is
            // requested again on the next call.
            _schema = _schema ?? _schemaProvider.GetSchema(_dataSource, _credentials);
            return _schema;
        }

        private static DataSource CreateDataSource(string factoryClassName, string connectionString)
        {
            var connectionProperties = new ConnectionProperties { DataProvider = factoryClassName, ConnectString = connectionString };
            return new DataSource { ConnectionProperties = connectionProperties };
        }

        internal static SqlDialect DetermineSqlDialect(string dataProvider)
        {
            // Matching ignores case, so "Sql" becomes "SQL" and gives MsSql. Any other name throws
            // ArgumentException, including the empty string that GetDataProvider returns.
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
                case "SQLITE":
                    return SqlDialect.SQLite;
                case "MYSQL":
                    return SqlDialect.MySQL;
                default:
                    throw new ArgumentException(string.Format("Data provider is not supported: {0}", dataProvider));
            }
        }

        private static string GetDataProvider(DataSource dataSource, IServiceProvider serviceProvider)
        {
            var connectionProperties = dataSource.GetConnectionProperties(serviceProvider.GetService<ResourceLocator>());
            // Missing connection properties yield an empty provider name, which
            // DetermineSqlDialect then rejects.
            if (connectionProperties == null) return "";
            return connectionProperties.DataProvider;
        }
    }
}

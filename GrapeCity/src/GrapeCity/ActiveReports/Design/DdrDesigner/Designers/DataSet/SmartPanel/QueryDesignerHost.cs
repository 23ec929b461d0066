/*
 * Connects the query designer to a page report data source. QueryDesignerHostBuilder fixes the
 * data source, credentials, SchemaProvider and SQL dialect at construction. Build hands these to a
 * QueryDesignerHost, together with a delegate that maps the builder's schema into the query
 * designer's schema model. The host turns the designer's command text and parameters into a Query
 * and passes it to the SchemaProvider for execution or validation. The raw schema is fetched once
 * per builder and shared by every host it builds, while the mapping runs again on each Schema
 * read.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser;
using CoreData = GrapeCity.ActiveReports.QueryDesigner.Implementation.Data;
using SchemaModel = GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.SchemaModel;
using ExtensibilityData = GrapeCity.ActiveReports.Extensibility.Data;
using ExtensibilitySchemaModel = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.Rendering;
using DataSchemaMapper = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel.DataSchemaMapper;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    /// <summary>
    /// This class is implementation of IQueryDesignerHost interface for DataSet designer.
    /// </summary>
    internal class QueryDesignerHost : IQueryDesignerHostInternal, IQueryDesignerHost
    {
        /// <summary>
        /// Set only in the constructor; the same data source, credentials and provider serve every
        /// execute and validate call.
        /// </summary>
        private readonly Credentials _credentials;
        private readonly SchemaProvider _schemaProvider;
        private readonly DataSource _dataSource;
        private readonly Func<SchemaModel.DataSchema> _obtainSchema;

        public SqlDialect Dialect { get; private set; }
        public IParametersConverter ParametersConverter { get; private set; }
        /// <summary>
        /// No caching here: each read calls the delegate, and a host built without one reports
        /// null.
        /// </summary>
        public SchemaModel.DataSchema Schema => _obtainSchema == null ? null : _obtainSchema();

        public QueryDesignerHost(Func<SchemaModel.DataSchema> obtain, DataSource dataSource, Credentials credentials, SqlDialect dialect, SchemaProvider schemaProvider, IParametersConverter converter = null)
        {
            _dataSource = dataSource;
            _credentials = credentials;
            _schemaProvider = schemaProvider;
            _obtainSchema = obtain;
            ParametersConverter = converter;
            Dialect = dialect;
        }

        public CoreData.DataTable ExecuteQuery(string commandText, CoreData.IDataParameter[] parameters, int timeout)
        {
            // Null or empty text throws a ReportException before the provider is called; otherwise
            // the provider's result table is mapped to the designer's DataTable type.
            if (string.IsNullOrEmpty(commandText))
                throw new ReportException(CommonResources.QueryIsEmptyError);

            var query = PrepareQuery(commandText, parameters);
            return DataSchemaMapper.MapDataTable(_schemaProvider.Execute(_dataSource, _credentials, query, timeout));
        }

        public string ValidateQuery(string commandText, CoreData.IDataParameter[] parameters)
        {
            if (string.IsNullOrEmpty(commandText))
                return CommonResources.QueryIsEmptyError;

            var query = PrepareQuery(commandText, parameters);
            var result = _schemaProvider.ValidateQuery(_dataSource, query, _credentials);

            // Only Invalid and NotSupported results produce a message; any other result returns
            // null, which means the query is accepted.
            return result.Result == QueryValidationResult.Invalid || result.Result == QueryValidationResult.NotSupported ? result.Message : null;
        }

        /// <summary>
        /// parameters must not be null, because it is enumerated directly. Each value becomes an
        /// expression built from its ToString text, so a value of 5 gives the text "5"; a null
        /// value still adds the parameter by name, without a value.
        /// </summary>
        private static Query PrepareQuery(string commandText, CoreData.IDataParameter[] parameters)
        {
            var query = new Query { CommandText = commandText };

            foreach (var parameter in parameters)
            {
                var newParam = new QueryParameter { Name = parameter.ParameterName };
                if (parameter.Value != null)
                {
                    newParam.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(parameter.Value.ToString());
                }
                query.QueryParameters.Add(newParam);
            }

            return query;
        }
    }

    /// <summary>
    /// Builds IQueryDesignerHost instances.
    /// </summary>
    public class QueryDesignerHostBuilder
    {
        private readonly IParametersConverter _parametersConverter;
        private readonly DataSource _dataSource;
        private readonly Credentials _credentials;
        private readonly SqlDialect _dialect;
        private readonly SchemaProvider _schemaProvider;
        /// <summary>
        /// Schema cache filled by ObtainSchema; the only field that changes after construction.
        /// </summary>
        private ExtensibilitySchemaModel.DataSchema _schema;

        /// <summary>
        /// Initializes the QueryDesignerHostBuilder instance.
        /// </summary>
        /// <param name="dataProvider">The data provider invariant name.</param>
        /// <param name="connectionString">The connection string.</param>
        public QueryDesignerHostBuilder(string dataProvider, string connectionString)
            : this(CreateDataSource(dataProvider, connectionString), new Credentials())
        {
        }

        internal QueryDesignerHostBuilder(DataSource dataSource, Credentials credentials, IServiceProvider serviceProvider = null, IParametersConverter converter = null, SchemaProvider schemaProvider = null)
        {
            _dataSource = dataSource;
            _credentials = credentials;
            // Without a service provider an empty ServiceContainer is used, so every lookup in it,
            // including the ResourceLocator, finds nothing.
            serviceProvider = serviceProvider ?? new ServiceContainer();
            _parametersConverter = converter;
            // When no SchemaProvider is given, a DataSourceService2 over the same service provider
            // is created.
            _schemaProvider = schemaProvider ?? new DataSourceService2(serviceProvider);
            // The dialect is decided here, so an unsupported provider makes the constructor itself
            // throw ArgumentException.
            _dialect = DetermineSqlDialect(GetDataProvider(dataSource, serviceProvider));
        }

        /// <summary>
        /// Builds IQueryDesignerHost instance.
        /// </summary>
        /// <returns></returns>
        public IQueryDesignerHost Build()
        {
            // The delegate captures this builder, so all hosts built from it share one cached
            // schema.
            return new QueryDesignerHost(
                () => DataSchemaMapper.MapDataSchema(ObtainSchema()), _dataSource, _credentials, _dialect, _schemaProvider, _parametersConverter);
        }

        internal ExtensibilitySchemaModel.DataSchema ObtainSchema()
        {
            // A null result is not kept, so the next call asks the SchemaProvider again.
            _schema = _schema ?? _schemaProvider.GetSchema(_dataSource, _credentials);

            return _schema;
        }

        private static DataSource CreateDataSource(string dataProvider, string connectionString)
        {
            var connectionProperties = new ConnectionProperties
            {
                DataProvider = dataProvider,
                ConnectString = connectionString
            };
            return new DataSource { ConnectionProperties = connectionProperties };
        }

        /// <summary>
        /// Determines the IQueryDesignerHost.Dialect
        /// </summary>
        /// <param name="dataProvider">Data provider of the DataSource.</param>
        /// <exception cref="ArgumentException">Thrown when data provider is unknown.</exception>
        /// <returns>The sql dialect object</returns>
        internal static SqlDialect DetermineSqlDialect(string dataProvider)
        {
            // Matching ignores case because the name is upper-cased first: "PostgreSql" becomes
            // "POSTGRESQL" and maps to PostgreSQL.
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
                    // Any other name, including the empty string from GetDataProvider, throws.
                    throw new ArgumentException($"Data provider is not supported: {dataProvider}");
            }
        }

        /// <summary>
        /// Gets the type of the data provider.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="serviceProvider">The IServiceProvider.</param>
        private static string GetDataProvider(DataSource dataSource, IServiceProvider serviceProvider)
        {
            var connectionProperties = dataSource.GetConnectionProperties(serviceProvider.GetService<ResourceLocator>());
            if (connectionProperties == null)
            {
                // Missing connection properties give the empty string, which DetermineSqlDialect
                // rejects.
                return "";
            }
            return connectionProperties.DataProvider;
        }
    }
}

/*
 * Backs a data-binding wizard by testing connections, validating queries and reading data schemas
 * for report data sources, choosing the path by the provider name. The constructor pulls its
 * collaborators from the service provider: one schema provider reads schemas, a second one
 * validates connection strings and queries, and a providers factory creates ADO.NET factories.
 * Connection tests send JSON to a request check followed by a schema load, XML and CSV to
 * connection-string validation, and four named database providers to opening a real connection.
 * Validation and schema reads run on worker threads, and exceptions inside them come back as error
 * results rather than being thrown.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Drawing;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.AI.Contracts;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.BI.Data;
using GrapeCity.BI.Data.DataProviders.Json;
using System.Configuration;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSourceConnectionService : IDataWizardService, WizardServices
    {
        /// <summary>
        /// Resolved from the service provider when one is registered. Otherwise it is built from
        /// the supplied provider list, with named connection strings resolved through
        /// ConnectionStringNames. Only GetFactory reads it.
        /// </summary>
        private readonly IDataProvidersFactory _providersFactory;
        /// <summary>
        /// Used for connection-string and query validation only. Schema reading goes through
        /// SchemaProvider instead.
        /// </summary>
        private readonly SchemaProvider _validator;
        /// <summary>
        /// These three properties look the service up again on every access instead of caching it.
        /// They depend on ServiceProvider, which the constructor assigns only near its end.
        /// </summary>
        public ResourceLocator ResourceLocator => ServiceProvider.FindService<ResourceLocator>();
        public IObjectDataSourceProvider ObjectDataSourceProvider => ServiceProvider.FindService<IObjectDataSourceProvider>();
        private IConnectionStringsProvider ConnectionStringsProvider => ServiceProvider.FindService<IConnectionStringsProvider>();

        /// <summary>
        /// isDndApiCall is passed to the WizardManager. It also decides whether the name creation
        /// service receives the designer container's components.
        /// </summary>
        public DataSourceConnectionService(IServiceProvider serviceProvider, IEnumerable<DataProviderInfo> dataProviders, bool isDndApiCall = false)
        {
            SchemaProvider = serviceProvider.FindService<DataSourceSchemaProvider>();
            _validator = serviceProvider.FindService<SchemaProvider>();
            _providersFactory = serviceProvider?.FindService<IDataProvidersFactory>() ?? new CustomDataProvidersFactory(dataProviders, ConnectionStringNames.GetConnectionString);
            // The manager receives this instance before ServiceProvider is assigned further down.
            // Until then, ServiceProvider and the lookup properties that depend on it see null.
            WizardManager = new WizardManager(this, isDndApiCall);
            EvaluatorService = new ExpressionEvaluatorFactory();
            SampleReportsProvider = serviceProvider.FindService<ISampleReportsProvider>();
            ReportImageAnalyzerService = serviceProvider.FindService<GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer>();
            ReportColorsProvider = serviceProvider.FindService<CatalogBase>();
            AIDataRegionsCache = serviceProvider.FindService<AiDataRegionsCache>();
            ServiceProvider = serviceProvider;
            // The cast yields null when no IDesignerHost is registered. The null-conditional chain
            // then passes null to the name creation service.
            var designerHost = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            //DesignerHost.Container is not initialized when designer is opening??
            //hard to attach declarationContainer at this stage
            //creation service should not lookup for the generated report-expression datasets in container.
            //isApiCall flag meant to address it - only for lookup generated datasets, not for creating
            NameCreationService = new ReportNameCreationService(isDndApiCall ? designerHost?.Container?.Components : null);
        }

        public DbProviderFactory GetFactory(string providerName)
        {
            return _providersFactory.GetFactory(providerName);
        }

        /// <summary>
        /// The provider name is compared against each known provider in turn, and JSON is checked
        /// first. A provider that matches none of the branches returns success without any check
        /// being made.
        /// </summary>
        public async Task<OperationResult> TestConnectionAsync(string providerName, string connectionString)
        {
            if (providerName == DataSourceDescriptor.Json.Provider)
            {
                return await TestJsonConnectionAsync(connectionString);
            }

            if (providerName == DataSourceDescriptor.XML.Provider || providerName == DataSourceDescriptor.CSV.Provider)
            {
                var v = _validator.ValidateConnectionString(providerName, connectionString, false);
                // The validation runs synchronously; Task.FromResult only wraps its outcome for
                // the async signature.
                return await Task.FromResult(v.IsValid ? OperationResult.Success() : OperationResult.Error(v.Message));
            }

            if (providerName == DataSourceDescriptor.SQLite.Provider ||
                providerName == DataSourceDescriptor.MSSQLServer.Provider ||
                providerName == DataSourceDescriptor.MySQL.Provider ||
                providerName == DataSourceDescriptor.PostgreSQL.Provider)
            {
                return await TestDatabaseConnection(providerName, connectionString);
            }

            return OperationResult.Success();
        }

        /// <summary>
        /// TestAdoConnectionAsync already catches its own failures. This catch therefore mainly
        /// covers GetFactory throwing for a provider name the factory cannot resolve.
        /// </summary>
        private async Task<OperationResult> TestDatabaseConnection(string providerName, string connectionString)
        {
            try
            {
                var factory = GetFactory(providerName);
                return await TestAdoConnectionAsync(factory, connectionString);
            }
            catch(Exception ex)
            {
                return OperationResult.Error(ex.Message);
            }
        }
        /// <summary>
        /// The whole dispatch runs inside Task.Run, so the caller's thread is not blocked. Any
        /// exception, including one from a null Query in the XML path, becomes an error result. The
        /// JSON path ignores eval and validates against the connection string exactly as given.
        /// </summary>
        public Task<OperationResult> ValidateAsync(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool isIntegratedSecurity)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (queryValidationSettings.DataProvider == DataSourceDescriptor.Json.Provider)
                    {
                        return ValidationJson(queryValidationSettings.Query, queryValidationSettings.ConnectionString, queryValidationSettings.DataProvider);
                    }
                    else if (queryValidationSettings.DataProvider == DataSourceDescriptor.XML.Provider)
                    {
                        return ValidationXml(queryValidationSettings, eval);
                    }
                    else
                    {
                        return ValidationAdo(queryValidationSettings, eval, isIntegratedSecurity);
                    }
                }
                catch (Exception ex)
                {
                    return OperationResult.Error(ex.Message);
                }
            });
        }

        public WizardViewModelManager WizardManager { get; }
        public DataSourceSchemaProvider SchemaProvider { get; }
        public IServiceProvider ServiceProvider { get; set; }
        public NameCreationService2 NameCreationService { get; set; }
        public ISampleReportsProvider SampleReportsProvider { get; }

        public GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer ReportImageAnalyzerService { get; }
        public CatalogBase ReportColorsProvider { get; }
        public IExpressionEvaluatorFactory EvaluatorService { get; }
        public AiDataRegionsCache AIDataRegionsCache { get; }

        public async Task<DataSchema2> GetSchemaAsync(PageReportModel.DataSource dataSource, PageReportModel.Query query, DataSourceCredentials credentials, IEnumerable<ParameterItem> parameters)
        {
            // A missing query yields a null schema rather than an exception.
            if (query == null)
            {
                return null;
            }
            // The evaluator is built from the given parameters, so expressions in the data source
            // and query that refer to report parameters resolve before the schema is read.
            var evaluator = EvaluatorService.GetExpressionEvaluatorService(parameters);
            var evaluatedDataSource = dataSource.Evaluate(evaluator);
            var evaluatedQuery = query.EvaluateAsQuery(evaluator);
            // GetSchema is blocking, so it is moved to a worker thread. Exceptions it throws
            // surface when the returned task is awaited.
            return await Task.Run(() => SchemaProvider.GetSchema(evaluatedDataSource, evaluatedQuery, credentials));
        }

        public Task<DataSchema> GetSchemaAsync(PageReportModel.DataSource dataSource, DataSourceCredentials credentials, IEnumerable<ParameterItem> parameters)
        {
            // an overload without "query", whereas its "datasource" has an ALREADY BUILT connection string
            var evaluatedConnectionProperties = dataSource.ConnectionProperties.Evaluate(EvaluatorService.GetExpressionEvaluatorService(parameters));
            return Task.Run(() => SchemaProvider.GetSchema(evaluatedConnectionProperties, credentials));
        }

        /// <summary>
        /// The test only opens the connection; no command is run. The using block disposes the
        /// connection afterwards. A factory that returns a null connection, or an open that fails,
        /// produces an error result carrying the exception message.
        /// </summary>
        public async Task<OperationResult> TestAdoConnectionAsync(DbProviderFactory dbFactory, string connectionString)
        {
            try
            {
                using (var connection = dbFactory.CreateConnection())
                {
                    if (connection == null)
                    {
                        throw new Exception("Connection was not created");
                    }

                    connection.ConnectionString = connectionString;
                    await connection.OpenAsync();
                    return OperationResult.Success();
                }
            }
            catch (Exception ex)
            {
                return OperationResult.Error(ex.Message);
            }
        }

        private string EvaluateConnectionString(ExpressionInfo connectionString, IExpressionEvaluatorService expressionEvaluator)
        {
            // A null evaluation result becomes an empty string, so CreateTestDataSource never
            // receives null.
            var result = connectionString.EvaluateExpressionAsObject(expressionEvaluator);
            if (result == null)
            {
                return string.Empty;
            }

            return result.ToString();
        }

        private OperationResult ValidationAdo(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool integratedSecurity)
        {
            try
            {
                // The three cheap checks run before any expression is evaluated. A null query or
                // empty command text therefore fails with the empty-query message, and malformed
                // text fails with the invalid-query message.
                if (queryValidationSettings.Query is null)
                {
                    throw new Exception(DataBindingWizardResources.SQLCommandQueryIsEmpty);
                }
                if (queryValidationSettings.Query.CommandText.IsEmptyString)
                {
                    throw new Exception(DataBindingWizardResources.SQLCommandQueryIsEmpty);
                }

                if (!queryValidationSettings.Query.CommandText.IsValid())
                {
                    throw new Exception(DataBindingWizardResources.SQLQueryCommandIsInvalid);
                }

                var evaluatedQuery = queryValidationSettings.Query.EvaluateAsQuery(eval);
                var evaluatedConnectionString = EvaluateConnectionString(queryValidationSettings.ConnectionString, eval);
                var evaluatedDataSource = CreateTestDataSource(queryValidationSettings, integratedSecurity, evaluatedConnectionString);

                // Only Invalid and NoDataSourceConnection count as failures here, so any other
                // outcome passes. This is looser than the JSON and XML paths, which accept only
                // Valid and ValidWithoutFields.
                var result = _validator.ValidateQuery(evaluatedDataSource, evaluatedQuery);
                if (result.Result == QueryValidationResult.Invalid
                    || result.Result == QueryValidationResult.NoDataSourceConnection)
                {
                    throw new Exception(result.Message);
                }
                else
                {
                    return OperationResult.Success();
                }
            }
            catch (Exception ex)
            {
                return OperationResult.Error(ex.Message);
            }
        }

        /// <summary>
        /// The data source exists only for the validation call. It has an empty name, and its
        /// connection string is marked as an expression type.
        /// </summary>
        private static PageReportModel.DataSource CreateTestDataSource(WizardManager.QueryValidationSettings queryValidationSettings, bool integratedSecurity, string evaluatedConnectionString)
        {
            return new PageReportModel.DataSource()
            {
                Name = string.Empty,
                ConnectionProperties =
                {
                    ConnectString = evaluatedConnectionString,
                    ConnectStringType = ConnectStringType.Expression,
                    DataProvider = queryValidationSettings.DataProvider,
                    IntegratedSecurity = integratedSecurity,
                }
            };
        }

        public OperationResult ValidationJson(PageReportModel.Query query, string connectionString, string provider)
        {
            // Integrated security is forced off and the prompt is empty. The connection string is
            // used unevaluated, exactly as passed in.
            var ds = new PageReportModel.DataSource()
            {
                ConnectionProperties = new ConnectionProperties
                {
                    ConnectString = connectionString,
                    ConnectStringType = ConnectStringType.Expression,
                    DataProvider = provider,
                    IntegratedSecurity = false,
                    Prompt = ""
                }
            };
            var res = _validator.ValidateQuery(ds, query);
            // ValidWithoutFields is still a success. For example, a query that reaches the source
            // but yields no field list does not block the wizard.
            if (res.Result == QueryValidationResult.Valid || res.Result == QueryValidationResult.ValidWithoutFields)
            {
                return OperationResult.Success();
            }

            return OperationResult.Error(res.Message);
        }

        public OperationResult ValidationXml(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval)
        {
            // The query is evaluated, but the connection string is passed to the test data source
            // as stored. Integrated security is always off.
            var query = queryValidationSettings.Query.EvaluateAsQuery(eval);
            var ds = CreateTestDataSource(queryValidationSettings, false, queryValidationSettings.ConnectionString);
            var res = _validator.ValidateQuery(ds, query);
            if (res.Result == QueryValidationResult.Valid || res.Result == QueryValidationResult.ValidWithoutFields)
            {
                return OperationResult.Success();
            }

            return OperationResult.Error(res.Message);
        }

        private async Task<OperationResult> TestJsonConnectionAsync(string connectionString)
        {
            try
            {
                // This stays null unless one of the two callbacks sets it. Its final value is
                // whatever the validator reported last.
                OperationResult testConnectionResult = null;

                JsonConnectionString jsonConnection = JsonConnectionString.FromString(connectionString);
                await JsonValidator.ValidateQueryAsync(
                    new QueryParameters(jsonConnection.Uri,
                        jsonConnection.Method,
                        jsonConnection.Headers, jsonConnection.Body, jsonConnection.Data),
                    errorMessage => testConnectionResult = OperationResult.Error(errorMessage),
                    () => testConnectionResult = OperationResult.Success(),
                    ResourceLocator);

                // The schema load runs even when the request validation already reported an error.
                // A failed schema load overwrites whichever result the callbacks set, replacing it
                // with the cannot-get-schema message.
                bool loadSchemaResult = await Task.Run(() => LoadJsonSchema(connectionString));
                if (!loadSchemaResult)
                {
                    testConnectionResult = OperationResult.Error(DataBindingWizardResources.Error_CantGetTheSchema);
                }

                return testConnectionResult;
            }
            catch (Exception ex)
            {
                return OperationResult.Error(ex.Message);
            }
        }

        /// <summary>
        /// The schema is read with the root path query "$", using default credentials. Only
        /// DataSourceException is caught and turned into false. Any other exception propagates into
        /// the catch in TestJsonConnectionAsync.
        /// </summary>
        private bool LoadJsonSchema(string connectionString)
        {
            var ds = new PageReportModel.DataSource()
            {
                ConnectionProperties = new ConnectionProperties()
                {
                    DataProvider = "JSON",
                    ConnectString = connectionString
                }
            };
            
            DataSchema2 schema = null;
            try
            {
                schema = SchemaProvider.GetSchema(ds, new Query() {CommandText = "$" }, default(DataSourceCredentials));
            }
            catch (DdrDesigner.Services.Infrastructure.ReportData.DataSourceException ex)
            {
                var _ = string.Format(CommonResources.ErrorRetrievingSchemaMessage, ex.Message);
            }

            return schema != null;
        }

        /// <summary>
        /// The first non-null result is cached for later calls. If the provider is missing or
        /// returns null, ??= leaves the cache empty, so the next call tries the lookup again.
        /// </summary>
        public IReadOnlyCollection<ConnectionStringSettings> GetConnectionStringSettings() => _cachedStrings ??=  ConnectionStringsProvider?.GetConnectionStrings();
        private IReadOnlyCollection<ConnectionStringSettings> _cachedStrings;
    }
}

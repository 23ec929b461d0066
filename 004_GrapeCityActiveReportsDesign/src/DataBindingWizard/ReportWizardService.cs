/*
 * Serves the data binding wizard: it tests connections, validates queries and loads schemas, using
 * services located from the service provider given at construction. TestConnectionAsync chooses a
 * check by provider name. JSON sends the request and then loads a schema, XML and CSV validate the
 * connection string, four database providers open a real ADO.NET connection, and any other
 * provider passes unchecked. ValidateAsync runs a JSON, XML or ADO query check on the thread pool.
 * Before running, both validation and schema loading evaluate expressions against parameter test
 * values through EvaluatorService. Errors are reported as TestConnectionResult values rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data.Common;
using System.Net.Http;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Validator;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
    internal class ReportWizardService : IReportWizardService, IDataWizardService
    {
        private readonly IDataProvidersFactory _providersFactory;

        /// <summary>
        /// Looked up again on every access through ServiceProvider, so assigning a new
        /// ServiceProvider changes what this returns. The same holds for ObjectDataSourceProvider
        /// and ConnectionStringsProvider.
        /// </summary>
        public ResourceLocator ResourceLocator => ServiceProvider.FindService<ResourceLocator>();

        public IObjectDataSourceProvider ObjectDataSourceProvider => ServiceProvider.FindService<IObjectDataSourceProvider>();

        private readonly IDataSourceManager _validator;
        
        private IConnectionStringsProvider ConnectionStringsProvider => ServiceProvider.FindService<IConnectionStringsProvider>();


        public ReportWizardService(IServiceProvider serviceProvider, IEnumerable<DataProviderInfo> dataProviders, bool isDndApiCall = false)
        {
            SchemaProvider = serviceProvider.FindService<IDataSourceSchemaProvider>();
            _validator = serviceProvider.FindService<IDataSourceManager>();
            // When no IDataProvidersFactory is registered, a factory is built from the
            // dataProviders list passed in.
            _providersFactory = serviceProvider?.FindService<IDataProvidersFactory>() ??
                                new CustomDataProvidersFactory(dataProviders, ConnectionStringNames.GetConnectionString);
            // The manager receives this before SampleReportsProvider and the later properties are
            // assigned. Anything it reads from this during its own construction therefore sees
            // them unset.
            WizardManager = new WizardManager(this, isDndApiCall);
            EvaluatorService = new ReportWizardEvaluatorService();
            SampleReportsProvider = serviceProvider.FindService<ISampleReportsProvider>();
            ReportImageAnalyzerService = serviceProvider.FindService<AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer>();
            ReportColorsProvider = serviceProvider.FindService<IReportColorsProvider>();
            AIDataRegionsCache = serviceProvider.FindService<IAIDataRegionsCache>();
            ServiceProvider = serviceProvider;
            // This must follow the ServiceProvider assignment above, because it reads the property
            // and not the parameter.
            var dh = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            // Existing designer components go to the name service only for drag-and-drop API
            // calls. Otherwise, or when no IDesignerHost is found, it receives null.
            var components = isDndApiCall ? dh?.Container?.Components : null;
            NameCreationService = new ReportWizardNameCreationService(components);
        }

        public DbProviderFactory GetFactory(string providerName)
        {
            return _providersFactory.GetFactory(providerName);
        }

        public async Task<TestConnectionResult> TestConnectionAsync(string providerName, string connectionString)
        {
            // Provider names are compared with ordinal string equality, so a name differing only
            // in letter case matches none of the branches and falls through to success.
            if (providerName == DataSourceDescriptor.Json.Provider)
                return await TestJsonConnectionAsync(connectionString);

            if (providerName == DataSourceDescriptor.XML.Provider || providerName == DataSourceDescriptor.CSV.Provider)
            {
                var result = _validator.ValidateConnectionString(providerName, connectionString, false);
                // Task.FromResult is already complete, so this branch finishes synchronously.
                return await Task.FromResult(result.IsValid ? TestConnectionResult.Success() : TestConnectionResult.Error(result.Message));
            }

            if (providerName == DataSourceDescriptor.SQLite.Provider ||
                providerName == DataSourceDescriptor.MSSQLServer.Provider ||
                providerName == DataSourceDescriptor.MySQL.Provider ||
                providerName == DataSourceDescriptor.PostgreSQL.Provider)
                return await TestDatabaseConnection(providerName, connectionString);

            // Providers not listed above are reported as connected without any check.
            return TestConnectionResult.Success();
        }

        private async Task<TestConnectionResult> TestDatabaseConnection(string providerName, string connectionString)
        {
            try
            {
                // Resolving the factory sits inside the try, so a failure there is returned as an
                // error result just like a failed connection.
                var dbFactory = GetFactory(providerName);
                return await TestAdoConnectionAsync(dbFactory, connectionString);
            }
            catch (Exception ex)
            {
                return TestConnectionResult.Error(ex.Message);
            }
        }

        public Task<TestConnectionResult> ValidateAsync(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool isIntegratedSecurity)
        {
            // The validators are synchronous, so they run on the thread pool. An Exception thrown
            // inside becomes an error result, so the returned task does not fault for it.
            return Task.Run(() =>
            {
                try
                {
                    // The JSON path does not receive the evaluator; the query and connection
                    // string go to ValidationJson as they are.
                    if (queryValidationSettings.DataProvider == DataSourceDescriptor.Json.Provider)
                        return ValidationJson(queryValidationSettings.Query, queryValidationSettings.ConnectionString,
                            queryValidationSettings.DataProvider);
                    if (queryValidationSettings.DataProvider == DataSourceDescriptor.XML.Provider)
                        return ValidationXml(queryValidationSettings, eval);

                    // Every other provider, CSV included, goes through the ADO validation path.
                    return ValidationAdo(queryValidationSettings, eval, isIntegratedSecurity);
                }
                catch (Exception e)
                {
                    return TestConnectionResult.Error(e.Message);
                }
            });
        }

        public IWizardManager WizardManager { get; }

        public IDataSourceSchemaProvider SchemaProvider { get; }

        /// <summary>
        /// Services fetched in the constructor are not fetched again when this is reassigned; only
        /// the property-based lookups above follow the new value.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }
        public IReportWizardNameCreationService NameCreationService { get; set; }
        public ISampleReportsProvider SampleReportsProvider { get; }
        public AI.Contracts.Types.ReportFromImage.IOcrReportImageAnalyzer ReportImageAnalyzerService { get; }
        public IReportColorsProvider ReportColorsProvider { get; }
        public IEvaluatorService EvaluatorService { get; }
        public IAIDataRegionsCache AIDataRegionsCache { get; }

        /// <summary>
        /// A null query returns null before the data source is touched. Expressions in the data
        /// source and query are evaluated on the calling thread; only the schema fetch runs on the
        /// thread pool.
        /// </summary>
        public async Task<ISchemaView> GetSchemaAsync(DataSource dataSource, Query query, Credentials credentials = default,
            IEnumerable<ParameterViewModel> parameters = null)
        {
            if (query == null)
                return null;

            var evaluator = EvaluatorService.GetExpressionEvaluatorService(parameters);
            var evaluatedDataSource = dataSource.Evaluate(evaluator);
            var evaluatedQuery = query.EvaluateAsQuery(evaluator);
            return await Task.Run(() => SchemaProvider.GetSchema(evaluatedDataSource, evaluatedQuery, credentials));
        }

        /// <summary>
        /// This overload evaluates only the connection properties and returns the thread-pool task
        /// directly.
        /// </summary>
        public Task<DataSchema> GetSchemaAsync(DataSource dataSource, Credentials credentials = default, IEnumerable<ParameterViewModel> parameters = null)
        {
            var evaluator = EvaluatorService.GetExpressionEvaluatorService(parameters);
            var evaluatedConnectionProperties = dataSource.ConnectionProperties.Evaluate(evaluator);
            return Task.Run(() => SchemaProvider.GetSchema(evaluatedConnectionProperties, credentials));
        }

        /// <summary>
        /// A successful OpenAsync counts as success. The using block disposes the connection, and
        /// so closes it, before the result reaches the caller.
        /// </summary>
        public async Task<TestConnectionResult> TestAdoConnectionAsync(DbProviderFactory dbFactory, string connectionString)
        {
            try
            {
                using (var connection = dbFactory.CreateConnection())
                {
                    // DbProviderFactory.CreateConnection returns null for factories that do not
                    // override it. That case is turned into an error whose message is the text
                    // below.
                    if (connection == null)
                        throw new Exception("Connection was not created");
                    connection.ConnectionString = connectionString;
                    await connection.OpenAsync();
                    return TestConnectionResult.Success();
                }
            }
            catch (Exception e)
            {
                return TestConnectionResult.Error(e.Message);
            }
        }

        private string EvaluateConnectionString(ExpressionInfo connectionString, IExpressionEvaluatorService expressionEvaluator)
        {
            var eval = DataSourceHelper.EvaluateExpressionAsObject(connectionString, expressionEvaluator);
            // An expression that evaluates to null yields an empty connection string rather than
            // null.
            return eval != null ? eval.ToString() : string.Empty;
        }

        private TestConnectionResult ValidationAdo(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool integratedSecurity)
        {
            try
            {
                // Emptiness and syntax are checked before any evaluation, so malformed expression
                // text is reported without contacting the data source.
                if (queryValidationSettings.Query == null || queryValidationSettings.Query.CommandText.IsEmptyString)
                    throw new Exception(DataBindingWizardResources.SQLCommandQueryIsEmpty);

                if (!queryValidationSettings.Query.CommandText.IsValid())
                    throw new Exception(DataBindingWizardResources.SQLQueryCommandIsInvalid);

                var evaluatedQuery = queryValidationSettings.Query.EvaluateAsQuery(eval);
                var evaluatedConnectionString = EvaluateConnectionString(queryValidationSettings.ConnectionString, eval);

                var testDataSource = CreateTestDataSource(queryValidationSettings, integratedSecurity, evaluatedConnectionString);

                // Only Invalid and NoDataSourceConnection fail here, and every other result counts
                // as success. The JSON and XML paths instead accept only Valid and
                // ValidWithoutFields.
                var validation = _validator.ValidateQuery(testDataSource, evaluatedQuery, new Credentials());
                if (validation.Result == QueryValidationResult.Invalid ||
                    validation.Result == QueryValidationResult.NoDataSourceConnection)
                    throw new Exception(validation.Message);

                return TestConnectionResult.Success();
            }
            catch (Exception e)
            {
                return TestConnectionResult.Error(e.Message);
            }
        }

        /// <summary>
        /// Builds a nameless data source whose connection string has already been evaluated, with
        /// the default connect-string type and the wizard's provider and integrated-security
        /// choice.
        /// </summary>
        private static DataSource CreateTestDataSource(WizardManager.QueryValidationSettings queryValidationSettings,
            bool integratedSecurity, string evaluatedConnectionString)
        {
            return new DataSource
            {
                Name = String.Empty,
                ConnectionProperties =
                    {
                        ConnectString = evaluatedConnectionString,
                        ConnectStringType = default(ConnectStringType),
                        DataProvider = queryValidationSettings.DataProvider,
                        IntegratedSecurity = integratedSecurity,
                    }
            };
        }

        /// <summary>
        /// Builds its own data source, with Prompt set to empty and integrated security off,
        /// instead of using CreateTestDataSource. Any result other than Valid or ValidWithoutFields
        /// becomes an error carrying the validator's message.
        /// </summary>
        public TestConnectionResult ValidationJson(Query query, string connectionString, string provider)
        {
            var dataSource = new DataSource
            {
                ConnectionProperties = new ConnectionProperties
                {
                    ConnectString = connectionString,
                    ConnectStringType = default(ConnectStringType),
                    DataProvider = provider,
                    IntegratedSecurity = false,
                    Prompt = String.Empty
                }
            };
            var credentials = new Credentials();
            var result = _validator.ValidateQuery(dataSource, query, credentials);
            switch (result.Result)
            {
                case QueryValidationResult.Valid:
                case QueryValidationResult.ValidWithoutFields:
                    return TestConnectionResult.Success();
                default:
                    return TestConnectionResult.Error(result.Message);
            }
        }

        public TestConnectionResult ValidationXml(WizardManager.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval)
        {
            // The query is evaluated against parameters, but the connection string is passed to
            // the test data source without evaluation, and integrated security is always off.
            var evaluatedQuery = queryValidationSettings.Query.EvaluateAsQuery(eval);
            var testDataSource = CreateTestDataSource(queryValidationSettings, false, queryValidationSettings.ConnectionString);
            var credentials = new Credentials();
            var result = _validator.ValidateQuery(testDataSource, evaluatedQuery, credentials);
            switch (result.Result)
            {
                case QueryValidationResult.Valid:
                case QueryValidationResult.ValidWithoutFields:
                    return TestConnectionResult.Success();
                default:
                    return TestConnectionResult.Error(result.Message);
            }
        }

        /// <summary>
        /// Checks in two stages. First the JSON request is validated, and its callbacks set the
        /// result. Then a schema is loaded from the same connection string, and a failed load
        /// overrides even a successful request. If the schema loads and neither callback ran, the
        /// method returns null.
        /// </summary>
        private async Task<TestConnectionResult> TestJsonConnectionAsync(string connectionString)
        {
            try
            {
                TestConnectionResult testConnectionResult = null;
                // A connection string that cannot be parsed throws here and is turned into an
                // error result by the catch below.
                var jsonConn = BI.Data.DataProviders.Json.JsonConnectionString.FromString(connectionString);
                Action<string> onError = (errorMessage) =>
                {
                    testConnectionResult = TestConnectionResult.Error(errorMessage);
                };
                System.Action onSuccess = () =>
                {
                    testConnectionResult = TestConnectionResult.Success();
                };
                var queryParameters = new Controls.JsonDataSourceEditor.QueryParameters(jsonConn.Uri, jsonConn.Method, jsonConn.Headers, jsonConn.Body, jsonConn.Data);
                await Controls.JsonDataSourceEditor.JsonValidator.ValidateQueryAsync(queryParameters, onError, onSuccess, ResourceLocator);

                // LoadJsonSchema blocks, so it runs on the thread pool to keep the caller
                // responsive.
                var result = await Task.Run(() => LoadJsonSchema(connectionString));
                if (!result)
                    testConnectionResult = TestConnectionResult.Error(DataBindingWizardResources.Error_CantGetTheSchema);

                return testConnectionResult;
            }
            catch (Exception e)
            {
                return TestConnectionResult.Error(e.Message);
            }
        }

        /// <summary>
        /// Returns true only when a schema is obtained. A DataSourceException gives false, while
        /// any other exception propagates to the catch in TestJsonConnectionAsync.
        /// </summary>
        private bool LoadJsonSchema(string connectionString)
        {
            var dataSource = new DataSource
            {
                ConnectionProperties = new ConnectionProperties
                {
                    DataProvider = "JSON", ConnectString = connectionString
                }
            };
            ISchemaView schema = null;
            try
            {
                // "$" is the JSONPath root, so the schema is read from the whole document.
                schema = SchemaProvider.GetSchema(dataSource, new Query() {CommandText = "$"}, new Credentials());
            }
            catch (DataSourceException e)
            {
                var _ = string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorRetrievingSchemaMessage,
                    e.Message);
            }

            return schema != null;
        }

        private IReadOnlyCollection<ConnectionStringSettings> _cachedStrings;

        /// <summary>
        /// The list is fetched once and reused. A null result is not cached, because ??= queries
        /// the provider again on the next call.
        /// </summary>
        public IReadOnlyCollection<ConnectionStringSettings> GetConnectionStringSettings() =>
            _cachedStrings ??= ConnectionStringsProvider?.GetConnectionStrings();
    }
}

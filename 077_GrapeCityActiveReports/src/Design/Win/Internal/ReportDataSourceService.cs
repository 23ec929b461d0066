/*
 * Backs the report designer's data tools: it runs queries, checks data sources and queries, reads
 * schemas and reads stored procedure parameters for page report data sources. Each public path
 * first resolves a data source into evaluated connection properties through a lazily built
 * DataSourceManager. It then opens a connection through a lazily built provider factory whose
 * provider list comes from configuration. Most failures become localized messages or validation
 * outcomes and are not thrown raw. Both lazy objects are created on first use under locks, so one
 * service instance can be shared across threads.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using GrapeCity.ActiveReports.Configuration;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using GrapeCity.ActiveReports.Design.ArDesigner;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Extensibility.Data;
    using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering;
    using GrapeCity.ActiveReports.Rendering.DataProcessing;
    using GrapeCity.ActiveReports.Rendering.Tools;
    using GrapeCity.ActiveReports.ReportsCore.Data;
    using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
    using GrapeCity.BI.Data.DataProviders.Json;
    using GrapeCity.Enterprise.Data.Expressions;
    using GrapeCity.Enterprise.Data.Expressions.Evaluation;
    using CommandBehavior = System.Data.CommandBehavior;
    using CommandType = System.Data.CommandType;
    using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
    using IDataParameter = GrapeCity.ActiveReports.Extensibility.Data.IDataParameter;
    using IDataReader = System.Data.IDataReader;

    /// <summary>
    /// Design-time data source service that builds on DataSourceServiceBase. Validation overrides
    /// report problems through outcome objects, while Execute and the schema overload that takes
    /// only a data source report them as exceptions.
    /// </summary>
    internal sealed class ReportDataSourceService : DataSourceServiceBase
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IPackageService _packageService;
        /// <summary>
        /// Guards the one-time creation of _dataProviders in the Providers property.
        /// </summary>
        private readonly object _dataProvidersLockObject = new object();

        /// <summary>
        /// Volatile because Providers reads it outside the lock on its fast path. This lets a
        /// thread see a fully built factory without taking the lock.
        /// </summary>
        private volatile IDataProvidersFactory _dataProviders;

        /// <summary>
        /// Guards the one-time creation of _dataSourceHelper. The DataSourceHelper property takes
        /// this lock on every read, not only the first.
        /// </summary>
        private readonly object _dataSourceHelperLock = new object();

        private DataSourceManager _dataSourceHelper;

        /// <summary>
        /// Maps a data provider name to a function that reads a schema from an open connection.
        /// Built on first use from a copy of the configured data providers, then wrapped by
        /// Memoize.
        /// </summary>
        private Lazy<Func<string, Func<DbConnection, DataSchema>>> _schemaProvidersFactory;

        public ReportDataSourceService(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                throw new System.ArgumentNullException("serviceProvider");
            }

            _serviceProvider = serviceProvider;

            // The package service is optional; when it is absent, GetConnectionString falls back
            // to ConnectionStringNames.
            _packageService = _serviceProvider.GetService(typeof(IPackageService)) as IPackageService;

            // Deferred so configuration is read only when a schema is first requested, not when
            // the service is constructed.
            _schemaProvidersFactory = new Lazy<Func<string, Func<DbConnection, DataSchema>>>(() => SchemaProviderFactory.CreateSchemaProvidersFactory(GrapeCity.ActiveReports.Rdl.Tools.CollectionExtensions.AddRange(new GrapeCity.ActiveReports.Configuration.DataProviderInfoCollection(), ConfigurationManager.DataProviders)).Memoize());
        }
        /// <summary>
        /// Resolves and evaluates the connection properties, then delegates to
        /// DataSourceManager.ExecuteQuery. Empty credentials are passed as null and others as a
        /// user/password tuple. Every DataSourceException is rethrown as a plain Exception that
        /// carries a user-facing message.
        /// </summary>
        protected override DataTable Execute(DataSource dataSource, Credentials2 credentials, Query query, CommandBehavior cmdBehavior, int maxRows)
        {
            var connectionProperties = GetConnectionProperties(dataSource);
            if (connectionProperties == null)
            {
                throw new NotSupportedException("Connection string is not specified.");
            }

            try
            {
                return DataSourceHelper.ExecuteQuery(
                    connectionProperties,
                    query,
                    credentials.AreEmpty ? null : new Tuple<string, string>(credentials.UserName, credentials.Password),
                    cmdBehavior,
                    maxRows, true);
            }
            catch (DataSourceException ex)
            {
                // When the provider gives no text here, a fixed fallback is used. For example, an
                // empty ex.Message produces the opening-connection format filled with "Unable to
                // create connection".
                if (ex.Code == DataSourceException.Codes.UnableToCreateConnection)
                {
                    throw new Exception(ErrorOpeningConnectionMessage(
                        string.IsNullOrEmpty(ex.Message) ? "Unable to create connection" : ex.Message));
                }
                else if(ex.Code == DataSourceException.Codes.UnableToOpenConnection)
                {
                    throw new Exception(ErrorOpeningConnectionMessage(ex));
                }
                else if (ex.Code == DataSourceException.Codes.ExecuteQueryError)
                {
                    throw new Exception(ErrorExecutingQueryMessage(ex));
                }
                else if (ex.Code == DataSourceException.Codes.DataProviderWasNotLoaded ||
                        ex.Code == DataSourceException.Codes.DataProviderWasNotSpecified ||
                        ex.Code == DataSourceException.Codes.UnknownDataProvider)
                {
                    // Provider loading and selection errors keep the original message unchanged,
                    // the same as any other unlisted code.
                    throw new Exception(ex.Message);
                }
                else
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        public static string ErrorOpeningConnectionMessage(Exception exception)
        {
            // A null exception fills the format with an empty string.
            return string.Format(CommonResources.ErrorOpeningConnectionMessage, exception?.Message ?? "");
        }

        public static string ErrorOpeningConnectionMessage(string message)
        {
            return string.Format(CommonResources.ErrorOpeningConnectionMessage, message ?? "");
        }

        /// <summary>
        /// Created once per service and reused. It depends on Providers, the expression evaluator
        /// service and the ResourceLocator service, and any of those services may be null if not
        /// registered.
        /// </summary>
        private DataSourceManager DataSourceHelper
        {
            get
            {
                lock (this._dataSourceHelperLock)
                {
                    if (this._dataSourceHelper == null)
                    {
                        var evaluator = (IExpressionEvaluatorService)ServiceProvider.GetService(typeof(IExpressionEvaluatorService));

                        _dataSourceHelper = new DataSourceManager(Providers, evaluator, _serviceProvider.GetService<ResourceLocator>());
                    }

                    return _dataSourceHelper;
                }
            }
        }

        /// <summary>
        /// Checks a query by running it for real against a single row. The steps in order are:
        /// resolve properties, evaluate the query, create and open the connection, build the
        /// command, read, then inspect the columns. Execution errors become "invalid query"
        /// outcomes. Errors before execution are reported as connection errors by the outer catch.
        /// </summary>
        protected override QueryValidationOutcome ValidateQuery(DataSource dataSource,
            Query query, Credentials2 credentials, ISynchronizeInvoke synchronizingObject)
        {
            DbConnection connection = null;
            try
            {
                var connectionProperties = GetConnectionProperties(dataSource);

                // Evaluated before any connection exists, so an expression error here is reported
                // by the outer catch as a connection-opening failure.
                var q = DataSourceHelper.EvaluateQuery(query);

                connection = PrepareConnection(connectionProperties, credentials);
                

                // PrepareConnection returns null only when the connection properties are null, so
                // this outcome means the data source resolved to nothing.
                if (connection == null)
                {
                    return new QueryValidationOutcome(QueryValidationResult.NoDataSourceConnection);
                }

                connection.Open();

                try
                {                   
                    // Command text comes from the evaluated query q, while parameter values come
                    // from the original query's parameter collection.
                    using (var cmd = CreateCommand(connection, q, dataSource.ConnectionProperties.DataProvider, query.QueryParameters))
                    {
                        // CreateCommand swallows every error and returns null, so a bad command
                        // text expression also lands here, not in the catch below.
                        if (cmd == null)
                        {
                            var message = string.Format(CommonResources.FailedToCreateCommandForDataProvider, connection.GetType().FullName);
                            return new QueryValidationOutcome(QueryValidationResult.Invalid, message, synchronizingObject);
                        }

                        // SingleRow is enough to expose column names and count while limiting the
                        // data fetched.
                        using (var dataReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                        {
                            // Names are compared case-insensitively, and the upper-cased form is
                            // reported. For example, columns "Id" and "ID" produce the message
                            // list "ID".
                            var duplicateFields = GetDuplicateFieldNames(dataReader).ToArray();
                            if (duplicateFields.Length != 0)
                            {
                                string message = string.Format(CommonResources.QueryHasDuplicateFields,
                                    string.Join(", ", duplicateFields));
                                return new QueryValidationOutcome(QueryValidationResult.Invalid, message, synchronizingObject);
                            }

                            // A query that returns no columns at all is treated as invalid even if
                            // it ran without error.
                            if (dataReader.FieldCount == 0)
                            {
                                string message = CommonResources.InvalidQuery;
                                return new QueryValidationOutcome(QueryValidationResult.Invalid, message, synchronizingObject);
                            }

                            // Pulls one row so provider errors that only appear while reading are
                            // caught by the inner catch and reported as query errors.
                            dataReader.Read();
                        }

                        // For the OBJECT and DATASET providers, a successful run still reports
                        // that fields cannot be listed.
                        if (CannotDetermineFields(dataSource.ConnectionProperties.DataProvider) == true)
                        {
                            return new QueryValidationOutcome(QueryValidationResult.ValidWithoutFields);
                        }

                        return new QueryValidationOutcome(QueryValidationResult.Valid);
                    }
                }
                catch (Exception e)
                {
                    // For JSON, the provider name is matched ignoring case. When the command text
                    // is an expression, an execution failure yields ValidWithoutFields instead of
                    // Invalid.
                    if (dataSource.ConnectionProperties.DataProvider.Equals("JSON", StringComparison.InvariantCultureIgnoreCase) == true &&
                        query.CommandText != null && query.CommandText.IsConstant == false)
                    {
                        return new QueryValidationOutcome(QueryValidationResult.ValidWithoutFields);
                    }

                    return new QueryValidationOutcome(QueryValidationResult.Invalid, ErrorExecutingQueryMessage(e), synchronizingObject);
                }
            }
            catch (Exception ex)
            {
                // Reached for failures in property resolution, query evaluation, connection
                // creation or Open, and all of them are worded as connection-opening errors.
                var message = ErrorOpeningConnectionMessage(ex.Message);
                return new QueryValidationOutcome(QueryValidationResult.Invalid, message, synchronizingObject);
            }
            finally
            {
                // Runs for every early return as well, so the connection is always closed once it
                // was created.
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Builds the query-execution error text. JSON provider errors are mapped by error code to
        /// localized details. An Excel provider error is recognized by its runtime type name and
        /// its Data entries. Any other exception contributes only its Message.
        /// </summary>
        public static string ErrorExecutingQueryMessage(Exception exception)
        {
            string format = CommonResources.ErrorExecutingQueryMessage;

            if (exception is JsonDataProviderException jsonException)
            {
                string details;
                switch (jsonException.ErrorCode)
                {
                    case JsonDataProviderException.ErrorCodes.InvalidJson:
                        details = CommonResources.InvalidJsonData;
                        break;
                    case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
                        details = CommonResources.InvalidJsonPath;
                        break;
                    case JsonDataProviderException.ErrorCodes.UnexpectedEndOfJson:
                        details = CommonResources.UnexpectedEndOfJsonPath;
                        break;
                    case JsonDataProviderException.ErrorCodes.UnexpectedSymbolInJsonPath:
                        details = CommonResources.UnexpectedSymbolInJsonPath;
                        break;
                    case JsonDataProviderException.ErrorCodes.NoDataNoLocateDataSource:
                        details = CommonResources.NoDataNoLocateDataSource;
                        break;
                    default:
                        // Unmapped JSON error codes fall back to the exception's own message.
                        details = jsonException.Message;
                        break;
                }

                return string.Format(format, details);
            }

            // The match is on the simple type name, so any DataException subclass named
            // ExcelDataProviderException takes this branch whatever its namespace.
            if (exception is System.Data.DataException dataException && dataException.GetType().Name == "ExcelDataProviderException")
            {
                string details;
                // Only a string "SourceNotFound" stored under "ErrorCode" gets the localized text,
                // with the "Source" entry inserted. Every other value uses the exception message.
                if (dataException.Data["ErrorCode"] is string errorCode && errorCode == "SourceNotFound")
                {
                    details = string.Format(CommonResources.ExcelDataSourceNotFound, dataException.Data["Source"]);
                }
                else
                {
                    details = dataException.Message;
                }

                return string.Format(format, details);
            }

            // A null exception yields the format filled with an empty string.
            return string.Format(format, exception?.Message ?? "");
        }

        /// <summary>
        /// Validates a data source without running a query. The steps in order are: expression
        /// check, provider support check, connection creation, provider-specific connection string
        /// check, non-null connection string, then Open. The first failing step decides the
        /// outcome, and any exception becomes Invalid with an opening-connection message.
        /// </summary>
        protected override DataSourceValidationOutcome ValidateDataSource(DataSource dataSource, Credentials2 credentials, ISynchronizeInvoke synchronizingObject, bool enableCredentialsValidation)
        {
            DbConnection connection = null;
            try
            {
                // The null-conditional reads mean a data source without connection properties
                // passes nulls, which CheckInvalidExpressionInConnectionString treats as invalid.
                if (CheckInvalidExpressionInConnectionString(dataSource.ConnectionProperties?.DataProvider, dataSource.ConnectionProperties?.ConnectString))
                {
                    return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid, CommonResources.InvalidExpressionInConnectionString, synchronizingObject);
                }
                 var connectionProperties = GetConnectionProperties(dataSource);

                // The provider must be registered in configuration with a non-null invariant name;
                // otherwise the result is NotSupported rather than Invalid.
                if (connectionProperties == null ||
                    ConfigurationManager.DataProviders.Get(connectionProperties.DataProvider).InvariantName == null)
                {
                    return new DataSourceValidationOutcome(DataSourceValidationResult.NotSupported, "Connection not supported", synchronizingObject);
                }
                
                // The connection is created before the connection string is checked, so an
                // exception from creation is caught below and reported as an opening failure.
                connection = PrepareConnection(connectionProperties, credentials);
                if (connection == null)
                {
                    return new DataSourceValidationOutcome(DataSourceValidationResult.NoConnection);
                }
                (bool isValid, string errorMesage) = ValidateConnectionString(connectionProperties.DataProvider, connectionProperties.ConnectString, enableCredentialsValidation);

                // ValidateConnectionString only checks JSON, XML and CSV (exact, case-sensitive
                // names), and any other provider passes here. Its argument-null exceptions are
                // caught by the catch below.
                if (!isValid)
                {
                    return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid, errorMesage, synchronizingObject);
                }
                // A connection whose string is null is reported as a parse error with empty
                // details.
                if (connection.ConnectionString == null)
                {
                    return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid,
                        ErrorParsingConnectionMessage(null), synchronizingObject);
                }

                // A successful Open is the final test, and no query is executed.
                connection.Open();
                return new DataSourceValidationOutcome(DataSourceValidationResult.Valid);
            }
            catch (Exception ex)
            {
                var message = ErrorOpeningConnectionMessage(ex);
                return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid, message, synchronizingObject);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Dispatches a provider-specific connection string check to DataSourceManager, and any
        /// other provider returns (true, null). The switch is case-sensitive, so "json" falls to
        /// the default. CSV receives the expression converted to a string, while JSON and XML
        /// receive the expression itself.
        /// </summary>
        private (bool IsValid, string Message) ValidateConnectionString(string dataProvider, ExpressionInfo connectionString, bool enableCredentialsValidation)
        {
            if (string.IsNullOrWhiteSpace(dataProvider))
            {
                throw new ArgumentNullException(nameof(dataProvider));
            }
            if (connectionString == null)
            {
                throw new ArgumentNullException(nameof(connectionString));
            }
            switch (dataProvider)
            {
                case "JSON":
                    return DataSourceHelper.ValidateJsonConnectionString(connectionString, enableCredentialsValidation);
                case "XML":
                    return DataSourceHelper.ValidateXmlConnectionString(connectionString);
                case "CSV":
                    return DataSourceHelper.ValidateCsvConnectionString((string)connectionString);

                default: return (true, null);
            }
        }

        /// <summary>
        /// Gets an error message that a data source connection could not be parsed.
        /// </summary>
        /// <param name="exception">An exception which occures while parsing a connection.</param>
        /// <returns>Localized error message.</returns>
        public static string ErrorParsingConnectionMessage(string exception)
        {
            // A null argument yields the format filled with an empty string.
            return string.Format(CommonResources.ErrorParsingConnectionMessage, exception ?? "");
        }

        /// <summary>
        /// Resolves the data source's connection properties with the ResourceLocator service, then
        /// has DataSourceManager evaluate their expressions. A null result is passed back so
        /// callers can report a missing connection.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.ConnectionProperties GetConnectionProperties(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            GrapeCity.ActiveReports.PageReportModel.ConnectionProperties connectionProperties = dataSource.GetConnectionProperties(_serviceProvider.GetService<ResourceLocator>());
            connectionProperties = DataSourceHelper.EvaluateConnectionProperties(connectionProperties);

            if (connectionProperties == null)
            {
                return null;
            }

            return connectionProperties;
        }

        /// <summary>
        /// Returns null for null properties. Otherwise it asks the provider factory for a
        /// connection and passes EvaluateExpressionAsString as the expression callback. Empty
        /// credentials map to LoginPasswordCredentials.Empty.
        /// </summary>
        private DbConnection PrepareConnection(ConnectionProperties connectionProperties,
            Credentials2 credentials)
        {
            if (connectionProperties == null)
            {
                return null;
            }

            try
            {
                return Providers.CreateConnection(connectionProperties,
                    EvaluateExpressionAsString,
                    credentials.AreEmpty ? LoginPasswordCredentials.Empty : new LoginPasswordCredentials(credentials.UserName, credentials.Password), _serviceProvider.GetService<ResourceLocator>(), null);
            }
            catch (ArgumentException)
            {
                // ArgumentException is rethrown unchanged, and other exception types also
                // propagate, because no other catch exists.
                throw;
            }
        }

        /// <summary>
        /// Returns true when the connection string should be rejected. A missing provider name or a
        /// null connection string always counts as invalid. For JSON, XML and CSV, both the
        /// evaluator service and ExpressionInfo.IsValid must accept the expression. Any other
        /// provider is never rejected here.
        /// </summary>
        private bool CheckInvalidExpressionInConnectionString(string dataProvider, ExpressionInfo connectionString)
        {
            if (string.IsNullOrWhiteSpace(dataProvider)) return true;
            if (connectionString == null) return true;
            switch (dataProvider)
            {
                case "JSON":
                case "XML":
                case "CSV":
                    var evaluator = _serviceProvider.GetService<IExpressionEvaluatorService>();
                    // Without an evaluator service, file-based providers cannot be checked, so the
                    // string is treated as invalid.
                    if (evaluator == null) return true;
                    var isValid = evaluator.IsValid(connectionString);
                    if (isValid)
                    {
                        return !connectionString.IsValid();
                    }

                    // isValid is false on this path, so this always returns true.
                    return !isValid;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Turns an unavailable schema provider into a NotSupportedException that names the data
        /// provider. Other DataSourceException codes are rethrown unchanged, and exceptions of
        /// other types propagate without mapping.
        /// </summary>
        public override DataSchema GetSchema(DataSource dataSource, Credentials2 credentials)
        {
            try
            {
                var connectionProperties = GetConnectionProperties(dataSource);
                return GetSchema(connectionProperties, credentials);
            }
            catch (DataSourceException e)
            {
                e.Code.ToString();
                if (e.Code == DataSourceException.Codes.SchemaProviderUnavaliable)
                {
                    throw new NotSupportedException(string.Format(CommonResources.NoSchemaProvider, dataSource.ConnectionProperties.DataProvider));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks up the schema function for the provider, opens a connection, runs the function on
        /// it and closes the connection in finally. Open failures and schema read failures are
        /// wrapped in DataSourceException with different codes, so callers can tell them apart.
        /// </summary>
        private DataSchema GetSchema(GrapeCity.ActiveReports.PageReportModel.ConnectionProperties connectionProperties, Credentials2 credentials)
        {
            var schemaProvider = GetSchemaProvider(connectionProperties.DataProvider);
            if (schemaProvider == null)
            {
                throw new DataSourceException(DataSourceException.Codes.SchemaProviderUnavaliable);
            }

            var connection = PrepareConnection(connectionProperties, credentials);
            try
            {
                // Open is kept in its own try so its failure gets the UnableToOpenConnection code,
                // not UnableToRetreiveSchema.
                connection.Open();
            }
            catch (Exception ex)
            {
                throw new DataSourceException(DataSourceException.Codes.UnableToOpenConnection, ex);
            }

            try
            {
                return schemaProvider(connection);

            }
            catch (Exception ex)
            {
                throw new DataSourceException(DataSourceException.Codes.UnableToRetreiveSchema, ex);
            }
            finally
            {
                connection.Close();
            }
        }

        private Func<DbConnection, DataSchema> GetSchemaProvider(string dataProvider)
        {
            // Reading Value builds the factory on the first call. After that, each call looks up
            // the function for this provider name.
            return this._schemaProvidersFactory.Value(dataProvider);
        }

        /// <summary>
        /// Returns the schema for one query, or null when the query or the resolved connection
        /// properties are null. A DataSourceException also yields null, while other exceptions
        /// propagate.
        /// </summary>
        public override ISchemaModel GetSchema(DataSource dataSource, Query query, Credentials2 credentials)
        {
            if (query == null)
            {
                return null;
            }

            var connectionProperties = GetConnectionProperties(dataSource);
            if (connectionProperties == null)
            {
                return null;
            }

            try
            {
                return DataSourceHelper.GetQuerySchema(
                    connectionProperties, query,
                    credentials.AreEmpty ? null : new Tuple<string, string>(credentials.UserName, credentials.Password));
            }
            catch (DataSourceException e)
            {
                ErrorRetreivingSchemaMessage(e);
                return null;
            }
        }

        public static string ErrorRetreivingSchemaMessage(Exception exception)
        {
            // A null exception yields the format filled with an empty string.
            return string.Format(CommonResources.ErrorRetrievingSchemaMessage, exception?.Message ?? "");
        }

        /// <summary>
        /// Asks DataSourceManager for the parameters of the stored procedure named by the command
        /// text, which is converted to a string, using the query timeout. Each result is copied to
        /// a DataParameter that keeps only name and value. Any error after the properties check
        /// yields an empty list. Missing connection properties still throw.
        /// </summary>
        public override ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query, Credentials2 credentials)
        {
            var connectionProperties = GetConnectionProperties(dataSource);
            if (connectionProperties == null)
            {
                throw new NotSupportedException("Connection string is not specified.");
            }

            try
            {
                var parameters =
                    DataSourceHelper.GetStoredProcedureParameters(connectionProperties, (string)query.CommandText,
                        credentials.AreEmpty
                            ? null
                            : new Tuple<string, string>(credentials.UserName, credentials.Password),
                        query.Timeout);
                return parameters.Select(p => (IDataParameter)new DataParameter(p.ParameterName, p.Value)).ToArray();
            }
            catch (Exception)
            {
                return new List<IDataParameter>();
            }
        }


        /// <summary>
        /// Builds a provider command from an open connection. It evaluates the command text, copies
        /// the timeout, maps the command type and binds parameters through the provider's adapter.
        /// It returns null for a null connection, a null command or any exception during setup, so
        /// callers must check for null instead of catching.
        /// </summary>
        private DbCommand CreateCommand(DbConnection connection, Query query, string dataProvider, QueryParameterCollection queryParameters)
        {
            if (connection == null)
            {
                return null;
            }

            var cmd = connection.CreateCommand();
            if (cmd == null)
            {
                var message = string.Format("Provider '{0}' could not create command for Query.",
                    connection.GetType().FullName);
                return null;
            }

            try
            {
                cmd.CommandText = EvaluateExpressionAsString(query.CommandText);
                cmd.CommandTimeout = query.Timeout;
                cmd.CommandType = MapCommandType(query.CommandType);

                // The check looks at query.QueryParameters, while binding uses the queryParameters
                // argument. In ValidateQuery these come from the evaluated query and the original
                // query respectively.
                if (query.QueryParameters != null && query.QueryParameters.Count > 0)
                {
                    // The adapter comes from the provider factory by provider name, and the
                    // as-cast gives null when the adapter does not support command parameters.
                    var adapter = Providers.GetAdapter(dataProvider) as IDbCommandParametersAdapter;
                    var expressionEvaulator = ServiceProvider.GetService<IExpressionEvaluatorService>();
                    DataSourceManager.SetCommandParameters(adapter, queryParameters, cmd, expressionEvaulator);
                }

                return cmd;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the availible data processing extensions.
        /// </summary>
        /// <returns>The list of identifiers of data processing extensions.</returns>
        public override DataProviderInfo[] AvailableDataProviders
        {
            get
            {
                // Each read copies the configured providers into a new array and sorts it, so
                // callers may change the result freely.
                DataProviderInfo[] providers = ConfigurationManager.DataProviders.ToArray();
                Array.Sort(providers, new DataProviderInfoComparer());
                return providers;
            }
        }

        /// <summary>
        /// Orders providers for display. Providers with the same invariant name compare equal. The
        /// provider named exactly "SQL" sorts first. All others sort by human-readable name using
        /// the current UI culture, case-sensitively. For example, names SQL, OLEDB and JSON with
        /// display names "Sql", "OLE DB" and "Json" sort as SQL, JSON, OLEDB.
        /// </summary>
        private sealed class DataProviderInfoComparer : IComparer
        {
            int IComparer.Compare(object a, object b)
            {
                return Compare((DataProviderInfo)a, (DataProviderInfo)b);
            }


            private static int Compare(DataProviderInfo infoX, DataProviderInfo infoY)
            {
                int result = string.CompareOrdinal(infoX.InvariantName, infoY.InvariantName);
                if (result == 0)
                {
                    return 0;
                }

                // x is checked first. Because the invariant names differ by this point, at most
                // one side can be "SQL".
                if (string.CompareOrdinal("SQL", infoX.InvariantName) == 0)
                {
                    return -1;
                }
                if (string.CompareOrdinal("SQL", infoY.InvariantName) == 0)
                {
                    return 1;
                }

                return string.Compare(infoX.HumanReadableName, infoY.HumanReadableName, false,
                    System.Globalization.CultureInfo.CurrentUICulture);
            }
        }

        private IServiceProvider ServiceProvider => _serviceProvider;
        

        /// <summary>
        /// Converts the report model command type to ADO.NET. Any unlisted value falls back to
        /// Text.
        /// </summary>
        private static CommandType MapCommandType(QueryCommandType commandType)
        {
            switch (commandType)
            {
                case QueryCommandType.Text:
                    return CommandType.Text;
                case QueryCommandType.TableDirect:
                    return CommandType.TableDirect;
                case QueryCommandType.StoredProcedure:
                    return CommandType.StoredProcedure;
                default:
                    return CommandType.Text;
            }
        }

        /// <summary>
        /// Turns an expression into command or connection text. Null gives an empty string. A
        /// constant is read directly without the evaluator. Otherwise the evaluator service's
        /// result is converted with Convert.ToString, so a null result also gives an empty string.
        /// Without an evaluator, the result is empty.
        /// </summary>
        private string EvaluateExpressionAsString(ExpressionInfo expression)
        {
            if (expression == null)
            {
                return string.Empty;
            }

            if (expression.IsConstant)
            {
                return expression.EvalConstString();
            }

            var evaluator = ServiceProvider.GetService<IExpressionEvaluatorService>();
            if (evaluator == null) return "";
            return Convert.ToString(evaluator.Evaluate(expression));
        }

        /// <summary>
        /// Resolves a connection string by name for the provider factory. When a package service
        /// exists, only its settings are searched, by exact Name match, and null comes back if
        /// there are no settings or no match. Without a package service, ConnectionStringNames
        /// resolves the name.
        /// </summary>
        private string GetConnectionString(string connectionString)
        {
            var connectionStringToUse = connectionString;
            if (_packageService != null)
            {
                var cc =  _packageService.GetConnectionStringSettings();
                if (cc == null)
                {
                    return null;
                }

                return cc.FirstOrDefault(x => x.Name == connectionStringToUse)?.ConnectionString;
            }

            return ConnectionStringNames.GetConnectionString(connectionStringToUse);
        }

        /// <summary>
        /// Double-checked lazy creation: the volatile fast path avoids the lock once the factory
        /// exists, and the second check inside the lock stops two threads from each building one.
        /// </summary>
        private IDataProvidersFactory Providers
        {
            get
            {
                if (_dataProviders != null)
                    return _dataProviders;

                lock (_dataProvidersLockObject)
                {
                    if (_dataProviders == null)
                    {
                        var configurationManager = ConfigurationManager;

                        // The factory receives GetConnectionString as its callback for resolving
                        // connection string names.
                        _dataProviders = new CustomDataProvidersFactory(configurationManager.DataProviders, GetConnectionString);
                    }
                }

                return _dataProviders;
            }
        }

        /// <summary>
        /// Looked up on every access, not cached. When no IConfigurationManager service is
        /// registered, a new ReportingConfiguration is built each time from the
        /// IConfigurationProvider service, which may be null.
        /// </summary>
        private IConfigurationManager ConfigurationManager
        {
            get
            {
                var configurationManager = _serviceProvider.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
                if (configurationManager == null)
                {
                    configurationManager = new ReportingConfiguration(_serviceProvider.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider);
                }

                return configurationManager;
            }
        }

        /// <summary>
        /// Checks that dataProvider cannot determine fields.
        /// </summary>
        /// <param name="dataProvider">Data provider identifier.</param>
        private static bool CannotDetermineFields(string dataProvider)
        {
            // ArrayList.Contains uses string equality, so the match is exact and case-sensitive;
            // "object" would not match "OBJECT".
            return CannotDetermineFieldsProviders.Contains(dataProvider);
        }

        /// <summary>
        /// Created on first read and then shared by all instances; it holds OBJECT and DATASET.
        /// </summary>
        private static IList cannotDetermineFieldsProviders;
        private static IList CannotDetermineFieldsProviders
        {
            get
            {
                if (cannotDetermineFieldsProviders == null)
                {
                    cannotDetermineFieldsProviders = new ArrayList()
                        {
                            "OBJECT",
                            "DATASET"
                        };
                }
                return cannotDetermineFieldsProviders;
            }
        }

        /// <summary>
        /// Lists field names that occur more than once, ignoring case. Names are upper-cased with
        /// the current culture, grouped, and each group key is returned. The query is lazy, so it
        /// must be enumerated while the reader is still open, as ValidateQuery does with ToArray.
        /// </summary>
        private static IEnumerable<string> GetDuplicateFieldNames(IDataReader dataReader)
        {
            return Enumerable.Range(0, dataReader.FieldCount)
                .Select(dataReader.GetName)
                .GroupBy(x=> x.ToUpper())
                .Where(c => c.Count() > 1)
                .Select(d=> d.Key);
        }
    }
}

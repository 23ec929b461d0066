namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Linq;
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.ReportsCore.Data;
	using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
	using GrapeCity.ActiveReports.Rendering.Data;
	using GrapeCity.Enterprise.Data.Expressions.Evaluation;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
	using System.Configuration;
	using GrapeCity.ActiveReports.Design.ArDesigner;
	using GrapeCity.ActiveReports.Design.Resources;
	using DdrDesigner = GrapeCity.ActiveReports.Design.DdrDesigner;
	using QueryValidationResult = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult;
	using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
	using IDataParameter = GrapeCity.ActiveReports.Extensibility.Data.IDataParameter;
	using DataSchema = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema;
	using System.Collections.Generic;
	using GrapeCity.BI.Data.DataProviders.Json;
	using static GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException;
	using System.Runtime.CompilerServices;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
	using GrapeCity.BI.Data.DataProviders;
	using IDataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory;
	using IDbCommandParametersAdapter = GrapeCity.ActiveReports.Core.Rendering.Data.IDbCommandParametersAdapter;

	internal sealed class DataSourceService2 : AsyncDataProvider
	{
		/// <summary>
		/// The lock for data providers asynchronous creation
		/// </summary>
		private readonly object _dataProvidersLockObject = new object();

		/// <summary>
		/// The lock for schema provider creation
		/// </summary>
		private readonly object _dataSourceHelperLock = new object();

		/// <summary>
		/// The service provider
		/// </summary>
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// The connection list service
		/// </summary>
		private readonly IPackageService _packageService;

		/// <summary>
		/// The data providers collection
		/// </summary>
		private volatile IDataProvidersFactory _dataProviders;

		private DataSourceService _dataSourceHelper;

		private Lazy<Func<string, Func<DbConnection, DataSchema>>> _schemaProvidersFactory;

		/// <summary>
		/// Data providers for which schema cannot be obtained
		/// </summary>
		private static IList cannotDetermineFieldsProviders;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceService2"/> class.
		/// </summary>
		/// <param name="serviceProvider">The ServiceProvider.</param>
		public DataSourceService2(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));
			_serviceProvider = serviceProvider;
			_packageService = _serviceProvider.GetService(typeof(IPackageService)) as IPackageService;
			// The schema provider factory is built on first use and memoized, so each provider
			// name is resolved only once. The configuration read at that moment is kept for the
			// life of the service.
			_schemaProvidersFactory = new Lazy<Func<string, Func<DbConnection, DataSchema>>>(() =>
			{
				return SchemaProvidersFactory.CreateSchemaProvidersFactory(GrapeCity.ActiveReports.Rdl.Tools.CollectionExtensions.AddRange(new DataProviderInfoCollection(), ConfigurationManager.DataProviders)).Memoize(false);
			});
		}

		/// <summary>
		/// Executes the specified query.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="credentials">The shared dataset credentials.</param>
		/// <param name="query">The query.</param>
		/// <param name="commandBehavior">The command behavior for the query.</param>
		/// <param name="maxRows">The maximum number of rows to retrieve.</param>
		/// <returns>
		/// A <see cref="DataTable"/> instance that is result of execution of the query.
		/// </returns>
		protected override DataTable Execute(DataSource dataSource, Credentials credentials, Query query,
			CommandBehavior commandBehavior, int maxRows)
		{
			var connProperties = GetConnectionProperties(dataSource);
			if (connProperties == null)
				throw new NotSupportedException("Connection string is not specified.");
			try
			{
				// Empty credentials are passed as null so the connection keeps its own user and
				// password. The trailing true is forwarded unchanged.
				return DataSourceHelper.ExecuteQuery(connProperties, query,
					credentials.AreEmpty ? null : new Tuple<string, string>(credentials.UserName, credentials.Password),
					commandBehavior, maxRows, true);
			}
			catch (DdrDesigner.Services.Infrastructure.ReportData.DataSourceException de)
			{
				// Each provider error code becomes an exception with a localized message for the
				// designer. Codes not listed keep only the original message and lose the inner
				// exception.
				if (de.Code == DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.UnableToCreateConnection)
				{
					throw new Exception(ErrorOpeningConnectionMessage(String.IsNullOrEmpty(de.Message) ? "Unable to create connection" : de.Message));
				}

				if (de.Code == DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.UnableToOpenConnection)
				{
					throw new Exception(ErrorOpeningConnectionMessage((Exception)de));
				}

				if (de.Code == DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.ExecuteQueryError)
				{
					throw new Exception(ErrorExecutingQueryMessage(de));
				}

				throw new Exception(de.Message);
			}
		}

		/// <summary>
		/// Gets the error message for a connection that could not be opened.
		/// </summary>
		/// <param name="ex">The exception.</param>
		public static string ErrorOpeningConnectionMessage(Exception ex)
		{
			// A null exception gives an empty detail rather than throwing. The resource string
			// must contain a {0} placeholder.
			return String.Format(CommonResources.ErrorOpeningConnectionMessage, (ex != null ? ex.Message : ""));
		}

		/// <summary>
		/// Gets the error message for a connection that could not be opened.
		/// </summary>
		/// <param name="message">The error text.</param>
		public static string ErrorOpeningConnectionMessage(string message)
		{
			return String.Format(CommonResources.ErrorOpeningConnectionMessage, message ?? "");
		}

		/// <summary>
		/// Gets the data source helper instance.
		/// </summary>
		/// <value>
		/// The data source helper.
		/// </value>
		private DataSourceService DataSourceHelper
		{
			get
			{
				// The helper is created once and shared. The lock keeps two threads from each
				// building their own copy.
				lock (_dataSourceHelperLock)
				{
					if (_dataSourceHelper == null)
					{
						var expressionService =
							(IExpressionEvaluatorService)ServiceProvider.GetService(typeof(IExpressionEvaluatorService));
						// Providers is resolved here, so the first use of the helper also creates
						// the provider factory. The two locks are taken in a fixed order: helper
						// lock, then provider lock.
						_dataSourceHelper = new DataSourceService(Providers, expressionService, _serviceProvider.FindService<ResourceLocator>());
					}
					return _dataSourceHelper;
				}
			}
		}

		/// <summary>
		/// Validates the specified query.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="query">The query.</param>
		/// <param name="credentials">The shared dataset credentials.</param>
		/// <param name="syncInvoke">The sync invoke.</param>
		protected override QueryValidationOutcome ValidateQuery(DataSource dataSource, Query query, Credentials credentials,
			ISynchronizeInvoke syncInvoke)
		{
			DbConnection connection = null;
			try
			{
				var connProperties = GetConnectionProperties(dataSource);
				var q = DataSourceHelper.EvaluateQuery(query);
				connection = PrepareConnection(connProperties, credentials);
				if (connection == null)
				{
					return new QueryValidationOutcome(QueryValidationResult.NoDataSourceConnection);
				}
				connection.Open();
				try
				{
					var command = CreateCommand(connection, q, dataSource.ConnectionProperties.DataProvider);
					if (command == null)
					{
						var message = string.Format(CommonResources.FailedToCreateCommandForDataProvider,
							connection.GetType().FullName);
						return new QueryValidationOutcome(QueryValidationResult.Invalid, message, syncInvoke);
					}
					using (var dataReader = command.ExecuteReader(CommandBehavior.SingleRow))
					{
						// Duplicate names are checked before FieldCount, so a reader with repeated
						// columns reports the duplicate list rather than a generic invalid query.
						var duplicateNames = GetDuplicateFieldNames(dataReader).ToArray();
						if (duplicateNames.Length > 0)
						{
							var message = string.Format(CommonResources.QueryHasDuplicateFields, string.Join(", ", duplicateNames));
							return new QueryValidationOutcome(QueryValidationResult.Invalid, message, syncInvoke);
						}
						if (dataReader.FieldCount == 0)
						{
							var message = CommonResources.InvalidQuery;
							return new QueryValidationOutcome(QueryValidationResult.Invalid, message, syncInvoke);
						}
						// Reading one row makes the provider actually run the query, so errors
						// that only appear on fetch are caught here. With SingleRow at most one
						// row is fetched.
						dataReader.Read();
					}
					// OBJECT and DATASET providers can execute the query without exposing usable
					// fields, so validation succeeds with ValidWithoutFields.
					if (CannotDetermineFields(dataSource.ConnectionProperties.DataProvider))
						return new QueryValidationOutcome(QueryValidationResult.ValidWithoutFields);
					return new QueryValidationOutcome(QueryValidationResult.Valid);
				}
				catch (Exception ex)
				{
					// An exception for a JSON source whose command text is an expression is not
					// treated as a failure. The expression only gets its value when the report
					// runs, so the query is reported as valid with no fields.
					var isJsonWithExpressions = dataSource.ConnectionProperties.DataProvider.Equals("JSON", StringComparison.InvariantCultureIgnoreCase) &&
					query.CommandText != null && !query.CommandText.IsConstant;
					if (isJsonWithExpressions)
					{
						return new QueryValidationOutcome(QueryValidationResult.ValidWithoutFields);
					}
					return new QueryValidationOutcome(QueryValidationResult.Invalid, ErrorExecutingQueryMessage(ex), syncInvoke);
				}
			}
			catch (Exception ex)
			{
				var message = string.Format(CommonResources.ErrorOpeningConnectionMessage, ex.Message);
				return new QueryValidationOutcome(QueryValidationResult.Invalid, message, syncInvoke);
			}
			finally
			{
				// The connection is closed on every path, including the early returns, because
				// those returns run after Open.
				if (connection != null)
					connection.Close();
			}
		}

		/// <summary>
		/// Ermitteln der Fehlermeldung für Fehler in "ExecuteQuery" 
		/// </summary>
		public static string ErrorExecutingQueryMessage(Exception ex)
		{
			var message = CommonResources.ErrorExecutingQueryMessage;
			if (ex is JsonDataProviderException jex)
			{
				// Known JSON error codes are replaced by localized texts. Any other code falls
				// back to the provider's own message.
				var exMsg = ((jex.ErrorCode == ErrorCodes.InvalidJson) ?
							 CommonResources.InvalidJsonData :
							 (jex.ErrorCode == ErrorCodes.InvalidJsonPath) ?
							 CommonResources.InvalidJsonPath :
							 (jex.ErrorCode == ErrorCodes.UnexpectedEndOfJson) ?
							 CommonResources.UnexpectedEndOfJsonPath :
							 (jex.ErrorCode == ErrorCodes.UnexpectedSymbolInJsonPath) ?
							 CommonResources.UnexpectedSymbolInJsonPath :
							 (jex.ErrorCode == ErrorCodes.NoDataNoLocateDataSource) ?
							 CommonResources.NoDataNoLocateDataSource :
							 jex.Message);
				return String.Format(message, exMsg);
			}
			else if (ex is DataException dex)
			{
				// The Excel provider exception is matched by type name, since only its name is
				// known here. The error code and source path are read from Data.
				if (dex.GetType().Name == "ExcelDataProviderException")
				{
					string msg;
					string ErroCode = dex.Data["ErrorCode"] as string;
					// For a missing Excel source, the Source entry is put into the message. A null
					// Source formats as empty text.
					if (ErroCode != null && ErroCode == "SourceNotFound")
					{
						msg = String.Format(CommonResources.ExcelDataSourceNotFound,
												dex.Data["Source"]);
					}
					else
					{
						msg = dex.Message;
					}
					return String.Format(message, msg);
				}
			}

			message = String.Format(message, (ex != null ? ex.Message : ""));
			return message;
		}

		/// <summary>
		/// Validates the data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="credentials">The shared dataset credentials.</param>
		/// <param name="syncInvoke">The sync invoke.</param>
		protected override DataSourceValidationOutcome ValidateDataSource(DataSource dataSource, Credentials credentials,
			ISynchronizeInvoke syncInvoke)
		{
			System.Data.Common.DbConnection connection = null;
			try
			{
				// Expression checks run before the connection properties are evaluated, because
				// evaluating an invalid expression would fail with a less specific message.
				if (CheckInvalidExpressionInConnectionString(dataSource.ConnectionProperties?.DataProvider,
					dataSource.ConnectionProperties?.ConnectString))
				{
					return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid,
						CommonResources.InvalidExpressionInConnectionString,
						syncInvoke);
				}
				var connProperties = GetConnectionProperties(dataSource);
				// A provider with no invariant name in the configured factories cannot create a
				// connection, so the source is reported as NotSupported instead of failing on
				// open.
				if ((connProperties == null) ||
				  (DataProviderFactories.Get(ConfigurationManager.DataProviders,
							   connProperties.DataProvider).InvariantName == null))
				{
					return new DataSourceValidationOutcome(DataSourceValidationResult.NotSupported, "Connection not supported", syncInvoke);
				}
				connection = PrepareConnection(connProperties, credentials);
				if (connection == null)
				{
					return new DataSourceValidationOutcome(DataSourceValidationResult.NoConnection);
				}
				(bool success, string message) validConnString = ValidateConnectionString(connProperties.DataProvider,
					connProperties.ConnectString);
				var validConnectionString = validConnString.success;
				var errorMessage = validConnString.message;
				if (!validConnectionString)
				{
					return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid, errorMessage, syncInvoke);
				}
				// A connection with a null connection string after preparation would fail on Open
				// with a provider-specific error, so it is reported here as a parse error with an
				// empty detail.
				if (connection.ConnectionString == null)
				{
					return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid, ErrorParsingConnectionMessage(null),
						syncInvoke);
				}
				connection.Open();
				switch (dataSource.ConnectionProperties.DataProvider)
				{
					// JSON and XML connections may open without reading their source, so a root
					// query ("$" or "/") forces the source to load and parse. A bad file then
					// fails here and is reported as Invalid.
					case "JSON":
						{
							var command = connection.CreateCommand();
							command.CommandText = "$";
							command.ExecuteReader(CommandBehavior.SingleRow);
							break;
						}
					case "XML":
						{
							var command = connection.CreateCommand();
							command.CommandText = "/";
							command.ExecuteReader(CommandBehavior.SingleRow);
							break;
						}
				}
				return new DataSourceValidationOutcome(DataSourceValidationResult.Valid);
			}
			catch (Exception ex)
			{
				var message = ErrorOpeningConnectionMessage(ex);
				return new DataSourceValidationOutcome(DataSourceValidationResult.Invalid, message, syncInvoke);
			}
			finally
			{
				if (connection != null)
					connection.Close();
			}
		}

		private (bool success, string message) ValidateConnectionString(string dataProvider, ExpressionInfo connectionString)
		{
			// ValidateDataSource calls this only after CheckInvalidExpressionInConnectionString
			// has passed, so these null checks are not reached from that path.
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
					return DataSourceHelper.ValidateJsonConnectionString(connectionString);

				case "XML":
					return DataSourceHelper.ValidateXmlConnectionString(connectionString);

				case "CSV":
					// The CSV validator takes plain text, so the expression is converted to a
					// string here. JSON and XML validators receive the expression itself.
					return DataSourceHelper.ValidateCsvConnectionString((string)connectionString);
			}
			// Providers other than JSON, XML and CSV have no connection string check here and
			// always pass.
			return (true, null);
		}

		/// <summary>
		/// Ermitteln der Fehlermeldung für Fehler in "ParseConnection" 
		/// </summary>
		public static string ErrorParsingConnectionMessage(string message)
		{
			return String.Format(CommonResources.ErrorParsingConnectionMessage, message ?? "");
		}

		/// <summary>
		/// Gets the connection properties.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		private ConnectionProperties GetConnectionProperties(DataSource dataSource)
		{
			var connection = dataSource.GetConnectionProperties(_serviceProvider.FindService<ResourceLocator>());
			connection = DataSourceHelper.EvaluateConnectionProperties(connection);
			// A null result from evaluation means no usable connection. Callers check for null and
			// report no connection or not supported.
			if (connection == null)
				return null;
			return connection;
		}

		/// <summary>
		/// Prepares the connection.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="credentials">The sharedDataSetCredentials.</param>
		private System.Data.Common.DbConnection PrepareConnection(ConnectionProperties connection, Credentials credentials)
		{
			if (connection == null)
			{
				return null;
			}
			try
			{
				var cnn = Providers.CreateConnection(connection, EvaluateExpressionAsString,
					credentials.AreEmpty ? GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials.Empty : new GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials(credentials.UserName, credentials.Password), _serviceProvider.FindService<ResourceLocator>(), null);
				return cnn;
			}
			catch (ArgumentException)
			{
				throw;
			}
		}

		/// <summary>
		/// check for invalid expression in connectionstring of JSON, XML or CSV
		/// </summary>
		/// <param name="dataProvider">The data provider name.</param>
		/// <param name="connectionString">The connection string.</param>
		private bool CheckInvalidExpressionInConnectionString(string dataProvider, ExpressionInfo connectionString)
		{
			// A missing provider name or connection string counts as invalid, so
			// ValidateDataSource returns Invalid instead of throwing on null later.
			if (string.IsNullOrWhiteSpace(dataProvider))
			{
				return true;
			}
			if (connectionString == null)
			{
				return true;
			}
			switch (dataProvider)
			{
				case "JSON":
				case "XML":
				case "CSV":
					break;
				default:
					return false;
			}
			var exprService = _serviceProvider.FindService<IExpressionEvaluatorService>();
			// Without an evaluator service the expression cannot be checked, so the string is
			// treated as invalid.
			if (exprService == null)
			{
				return true;
			}
			// If the evaluator rejects the connection string, the result is true (invalid). If it
			// accepts it, the expression's own IsValid check decides. Providers other than JSON,
			// XML and CSV are never flagged.
			var isExpression = exprService.IsValid(connectionString);
			if (isExpression)
			{
				return !connectionString.IsValid();
			}
			return !isExpression;
		}

		/// <summary>
		/// Gets the schema for specified data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="sharedCredentials">The shared dataset credentials.</param>
		public override DataSchema GetSchema(DataSource dataSource, Credentials sharedCredentials)
		{
			try
			{
				var connProperties = GetConnectionProperties(dataSource);
				return GetSchema(connProperties, sharedCredentials);
			}
			catch (DdrDesigner.Services.Infrastructure.ReportData.DataSourceException dse)
			{
				var code = dse.Code;
				// Only a missing schema provider becomes NotSupportedException with the provider
				// name. Other codes are rethrown unchanged.
				if (code == DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.SchemaProviderUnavaliable)
				{
					throw new NotSupportedException(String.Format(CommonResources.NoSchemaProvider, dataSource.ConnectionProperties.DataProvider));
				}
				throw;
			}
		}

		/// <summary>
		/// Gets the schema.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="credentials">The shared data set credentials.</param>
		/// <exception cref="DdrDesigner.Services.Infrastructure.ReportData.DataSourceException">
		/// SchemaProviderUnavaliable
		/// or
		/// UnableToOpenConnection
		/// or
		/// UnableToRetreiveSchema
		/// </exception>
		private DataSchema GetSchema(ConnectionProperties connection,
			Credentials credentials)
		{
			var schemaProvider = GetSchemaProvider(connection.DataProvider);
			// A missing schema provider is reported before any connection is made, so no
			// connection is opened for providers that cannot give a schema.
			if (schemaProvider == null)
				throw new DdrDesigner.Services.Infrastructure.ReportData.DataSourceException(DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.SchemaProviderUnavaliable);
			// PrepareConnection returns null when the properties are null. Open would then throw,
			// and the error is wrapped as UnableToOpenConnection.
			DbConnection dbConnection = PrepareConnection(connection, credentials);
			try
			{
				dbConnection.Open();
			}
			catch (Exception e)
			{
				throw new DdrDesigner.Services.Infrastructure.ReportData.DataSourceException(DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.UnableToOpenConnection, e);
			}
			try
			{
				return schemaProvider(dbConnection);
			}
			catch (Exception e)
			{
				throw new DdrDesigner.Services.Infrastructure.ReportData.DataSourceException(DdrDesigner.Services.Infrastructure.ReportData.DataSourceException.Codes.UnableToRetreiveSchema, e);
			}
			finally
			{
				// This finally covers only the schema call; if Open fails, the connection is never
				// closed here.
				dbConnection.Close();
			}
		}

		private Func<DbConnection, DataSchema> GetSchemaProvider(string dataProvider)
		{
			return _schemaProvidersFactory.Value(dataProvider);
		}

		/// <summary>
		/// Gets the schema for specified query.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="query">The query.</param>
		/// <param name="syncCredentials">The shared dataset credentials.</param>
		/// <returns>
		/// Value that represents schema of the query.
		/// </returns>
		public override DataSchemaResult GetSchema(DataSource dataSource, Query query, Credentials syncCredentials)
		{
			if (query == null)
				return null;
			var connProperties = GetConnectionProperties(dataSource);
			if (connProperties == null)
				return null;
			try
			{
				return DataSourceHelper.GetQuerySchema(connProperties, query,
					syncCredentials.AreEmpty ? null : new Tuple<string, string>(syncCredentials.UserName, syncCredentials.Password));
			}
			catch (DdrDesigner.Services.Infrastructure.ReportData.DataSourceException de)
			{
				// The formatted message is discarded. Callers only see null, the same result as a
				// missing query or connection.
				ErrorRetreivingSchemaMessage(de);
				return null;
			}
		}
		/// <summary>
		/// Ermitteln der Fehlermeldung für Fehler in "RetreiveSchema" 
		/// </summary>
		public static string ErrorRetreivingSchemaMessage(Exception ex)
		{
			return String.Format(CommonResources.ErrorRetrievingSchemaMessage, (ex != null ? ex.Message : ""));
		}

		/// <summary>
		/// Gets the parameters for the specified query.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="query">The query.</param>
		/// <param name="syncCredentials">The sharedCredentials.</param>
		/// <returns>
		/// Returns a <see cref="IDataParameter"/> collection.
		/// </returns>
		public override ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query,
			Credentials syncCredentials)
		{
			var connProperties = GetConnectionProperties(dataSource);
			if (connProperties == null)
				throw new NotSupportedException("Connection string is not specified.");
			try
			{
				// The command text is taken as a procedure name. Only name and value are copied
				// into new parameters, and any failure gives an empty list rather than an error.
				return DataSourceHelper.GetStoredProcedureParameters(connProperties, (string)query.CommandText,
					syncCredentials.AreEmpty ? null : new Tuple<string, string>(syncCredentials.UserName, syncCredentials.Password),
					query.Timeout).Select(t => new GrapeCity.ActiveReports.ReportsCore.Data.DataProviders.DataParameter(t.ParameterName, t.Value)).ToArray();
			}
			catch (Exception)
			{
				return new List<IDataParameter>();
			}
		}

		/// <summary>
		/// Creates DbCommand.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="query">The query.</param>
		/// <param name="dataProvider">Data provider name.</param>
		/// <returns>
		/// Command object.
		/// </returns>
		private System.Data.Common.DbCommand CreateCommand(System.Data.Common.DbConnection connection, Query query,
			string dataProvider)
		{
			if (connection == null)
				return null;

			var command = connection.CreateCommand();
			if (command == null)
			{
				return null;
			}
			try
			{
				// Any failure while setting text, timeout, type or parameters returns null.
				// ValidateQuery then reports it as a command creation failure.
				command.CommandText = EvaluateExpressionAsString(query.CommandText);
				command.CommandTimeout = query.Timeout;
				command.CommandType = MapCommandType(query.CommandType);
				// Parameters are bound through the provider's adapter only when the query has
				// some, so parameterless queries need no adapter.
				if (query.QueryParameters != null && query.QueryParameters.Count > 0)
				{
					var dbAdapter = Providers.GetAdapter(dataProvider) as IDbCommandParametersAdapter;
					var exprService = _serviceProvider.FindService<IExpressionEvaluatorService>();
					DataSourceService.SetCommandParameters(dbAdapter, query.QueryParameters, command, exprService);
				}
				return command;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the data provider list.
		/// </summary>
		/// <value>
		/// The available data providers.
		/// </value>
		public override DataProviderInfo[] AvailableDataProviders
		{
			get
			{
				// A copy is sorted, so the configured collection keeps its order.
				var ret = ConfigurationManager.DataProviders.ToArray();
				Array.Sort(ret, new DataProviderComparer());
				return ret;
			}
		}

		/// <summary>
		/// Gets the service provider.
		/// </summary>
		private IServiceProvider ServiceProvider => _serviceProvider;

		/// <summary>
		/// Maps the type of the query command.
		/// </summary>
		/// <param name="commandType">Type of the query command.</param>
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
				// Unknown command types fall back to Text.
				default:
					return CommandType.Text;
			}
		}

		/// <summary>
		/// Evaluates the expression as string.
		/// </summary>
		/// <param name="expression">The expression.</param>
		private string EvaluateExpressionAsString(ExpressionInfo expression)
		{
			// A null expression gives empty text, as does a missing evaluator. Constant
			// expressions are read directly without the evaluator.
			if (expression == null)
				return string.Empty;
			if (expression.IsConstant)
				return expression.EvalConstString();

			var expressionEvaluatorService = ServiceProvider.FindService<IExpressionEvaluatorService>();
			if (expressionEvaluatorService == null)
				return "";
			return Convert.ToString(expressionEvaluatorService.Evaluate(expression));
		}

		/// <summary>
		/// Gets the connection string by given connection string alias from application settings.
		/// </summary>
		/// <param name="connectionString">The connection string alias.</param>
		/// <returns>Connection string found in application settings.</returns>
		private string GetConnectionString(string connectionString)
		{
			// When the package service is present, its settings are the only lookup. A null list
			// gives null and does not fall back to ConnectionStringNames.
			if (_packageService != null)
			{
				IList<ConnectionStringSettings> connectionStringSettings = _packageService.GetConnectionStringSettings();
				if (connectionStringSettings == null)
				{
					return null;
				}
				var connectionStringSetting = connectionStringSettings.FirstOrDefault(by => by.Name == connectionString);
				return connectionStringSetting?.ConnectionString;
			}
			return ConnectionStringNames.GetConnectionString(connectionString);
		}

		/// <summary>
		/// Gets the data providers.
		/// </summary>
		/// <value>The data providers.</value>
		private IDataProvidersFactory Providers
		{
			get
			{
				// Double-checked locking: the volatile field lets the check without a lock see a
				// fully built factory, and the check inside the lock stops a second one being
				// built.
				if (_dataProviders != null)
					return _dataProviders;
				lock (_dataProvidersLockObject)
				{
					if (_dataProviders == null)
					{
						var configuration = ConfigurationManager;

						// GetConnectionString is passed so that named connection strings are
						// resolved through the package service when it exists.
						_dataProviders = new CustomDataProvidersFactory(configuration.DataProviders, GetConnectionString);
					}
					return _dataProviders;
				}
			}
		}

		/// <summary>
		/// Gets an instance of configuration manager.
		/// </summary>
		/// <value>The configuration manager.</value>
		private IConfigurationManager ConfigurationManager
		{
			get
			{
				// This is resolved on every access, with no caching. Without a registered manager
				// a new ReportingConfiguration is built each time.
				IConfigurationManager configurationManager = _serviceProvider.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
				if (configurationManager == null)
				{
					configurationManager = new ReportingConfiguration(_serviceProvider.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider);
				}

				return configurationManager;
			}
		}

		/// <summary>
		/// Determines whether it is possible to get a schema from query for specified data provider.
		/// </summary>
		/// <param name="dataProviderName">Name of the data provider.</param>
		/// <returns>
		///   <c>true</c> if fields cannot be determined; otherwise, <c>false</c>.
		/// </returns>
		private static bool CannotDetermineFields(string dataProviderName)
		{
			return CannotDetermineFieldsProviders.Contains(dataProviderName);
		}

		/// <summary>
		/// Gets the cannot determine fields providers.
		/// </summary>
		/// <value>
		/// The cannot determine fields providers.
		/// </value>
		private static IList CannotDetermineFieldsProviders
		{
			get
			{
				// Lazy initialization without a lock; a race can only build two equal lists, and
				// one of them is kept.
				if (cannotDetermineFieldsProviders == null)
				{
					var list = new ArrayList();
					list.Add("OBJECT");
					list.Add("DATASET");
					cannotDetermineFieldsProviders = list;
				}
				return cannotDetermineFieldsProviders;
			}
		}

		private static IEnumerable<string> GetDuplicateFieldNames(System.Data.IDataReader dataReader)
		{
			// Field names are grouped case-insensitively with ToUpper, so "Name" and "NAME" count
			// as one duplicate and the upper-cased form is reported. Example: fields Id, id, Name
			// give "ID".
			return Enumerable.Range(0, dataReader.FieldCount)
				.Select(i => dataReader.GetName(i))
				.GroupBy(n => n.ToUpper())
				.Where(g => g.Count() > 1)
				.Select(g => g.Key);
		}

		private sealed class DataProviderComparer : IComparer
		{
			/// <summary>
			/// Compares the specified x.
			/// </summary>
			/// <param name="x">The x.</param>
			/// <param name="y">The y.</param>
			private static int Compare(DataProviderInfo x, DataProviderInfo y)
			{
				// Equal invariant names compare as equal. "SQL" always sorts first. Everything
				// else is ordered by display name in the current UI culture, case-sensitively.
				if (string.CompareOrdinal(x.InvariantName, y.InvariantName) == 0)
					return 0;
				if (string.CompareOrdinal("SQL", x.InvariantName) == 0)
					return -1;
				if (string.CompareOrdinal("SQL", y.InvariantName) == 0)
					return 1;
				return string.Compare(x.HumanReadableName, y.HumanReadableName, false, System.Globalization.CultureInfo.CurrentUICulture);
			}

			int IComparer.Compare(object x, object y)
			{
				return Compare((DataProviderInfo)x, (DataProviderInfo)y);
			}
		}
	}
}

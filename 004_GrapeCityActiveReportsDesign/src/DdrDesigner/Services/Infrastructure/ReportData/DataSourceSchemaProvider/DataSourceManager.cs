/*
 * Validates report data sources and queries for the designer, reads query data, and turns provider
 * exceptions into readable messages. Data source validation runs in a fixed order: an expression
 * check on JSON, XML and CSV connection strings, then a per-provider check of the evaluated
 * string, then opening a real connection. Query validation runs the query with a single-row reader
 * and rejects duplicate or missing field names. Execute and GetParameters evaluate the connection
 * properties through the expression evaluator service and open connections through the connection
 * provider service, both taken from the injected service provider. The message helpers map each
 * provider's error codes to resource strings and fill placeholders from the exception's Data
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceSchemaProvider
{
	internal sealed class DataSourceManager : DataSourceSchemaProviderBase
	{
		/// <summary>
		/// Built once on first read and then shared by all instances; the lookup in
		/// CannotDetermineFields is case-sensitive, so "object" would not match "OBJECT".
		/// </summary>
		private static IList _cannotDetermineFieldsProviders;
		private readonly IServiceProvider _serviceProvider;

		private static IList CannotDetermineFieldsProviders
		{
			get
			{
				if (_cannotDetermineFieldsProviders == null)
				{
					_cannotDetermineFieldsProviders = new ArrayList();
					_cannotDetermineFieldsProviders.Add("OBJECT");
					_cannotDetermineFieldsProviders.Add("DATASET");
				}

				return _cannotDetermineFieldsProviders;
			}
		}

		/// <summary>
		/// These are looked up from the service provider on every access rather than stored, so
		/// each call sees whatever service is registered at that moment.
		/// </summary>
		private IConnectionProvider ConnectionProvider => _serviceProvider.GetService<IConnectionProvider>();
		private GrapeCity.ActiveReports.ResourceLocator ResourceLocator => _serviceProvider.FindService<GrapeCity.ActiveReports.ResourceLocator>();
		private GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService Evaluator => _serviceProvider.FindService<GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService>();

		public static DataSourceManager Create(IServiceProvider serviceProvider)
		{
			return new DataSourceManager(serviceProvider);
		}

		internal DataSourceManager(IServiceProvider serviceProvider)
		{
			// A null provider is rejected here because every property above dereferences it.
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
		}

		/// <summary>
		/// A null message is formatted as empty text, so the template still yields a complete
		/// sentence.
		/// </summary>
		public static string ErrorOpeningConnectionMessage(string message)
		{
			return String.Format(CommonResources.ErrorOpeningConnectionMessage, message ?? "");
		}

		/// <summary>
		/// Cases are tried top to bottom and the first matching type wins; for example, a
		/// FileNotFoundException produces CannotFindFile inside the opening-connection template,
		/// and any unmatched type contributes its own Message.
		/// </summary>
		public static string ErrorOpeningConnectionMessage(Exception exception)
		{
			string message;
			switch (exception)
			{
				case XmlDataProviderException xmlException:
					message = GetXmlDataProviderError(xmlException);
					break;
				case JsonDataProviderException jsonException:
					message = GetJsonDataProviderError(jsonException);
					break;
				case DataSetProviderException dataSetException:
					message = GetDataSetProviderError(dataSetException);
					break;
				case CsvDataProviderException csvException:
					message = GetCsvDataProviderError(csvException);
					break;
				case ObjectProviderException objectException:
					message = GetObjectProviderError(objectException);
					break;
				case DataException dataException:
					message = GetDataError(dataException);
					break;
				case FileNotFoundException _:
					message = CommonResources.CannotFindFile;
					break;
				default:
					message = exception.Message;
					break;
			}

			return String.Format(CommonResources.ErrorOpeningConnectionMessage, message);
		}

		private static string GetDataError(DataException dataException)
		{
			// If the "ErrorCode" entry is missing or not a string, the cast gives null and the
			// default branch returns the plain message.
			switch (dataException.Data["ErrorCode"] as string)
			{
				case "SourceNotFound":
					return string.Format(CommonResources.ExcelDataSourceNotFound, dataException.Data["Source"]);
				default:
					return dataException.Message;
			}
		}

		private static string GetCsvDataProviderError(CsvDataProviderException csvException)
		{
			string message;
			// DataNotFound and DataAccessError both map to CsvDataNotFound; WrongDataSourceType
			// inserts the exception's "TypeName" data entry into the template.
			switch (csvException.ErrorCode)
			{
				case CsvDataProviderException.ErrorCodes.DataNotFound:
					message = CommonResources.CsvDataNotFound;
					break;
				case CsvDataProviderException.ErrorCodes.DataAccessError:
					message = CommonResources.CsvDataNotFound;
					break;
				case CsvDataProviderException.ErrorCodes.NoDataHasBeenSet:
					message = CommonResources.CsvNoDataHasBeenSet;
					break;
				case CsvDataProviderException.ErrorCodes.WrongDataSourceType:
					message = String.Format(CommonResources.CsvWrongDataSourceType, csvException.Data["TypeName"]);
					break;
				default:
					message = csvException.Message;
					break;
			}

			return message;
		}

		private static string GetDataSetProviderError(DataSetProviderException dataSetException)
		{
			string message;
			switch (dataSetException.ErrorCode)
			{
				case DataSetProviderException.ErrorCodes.DataSetProviderNoDataNoLocateDataSource:
					message = CommonResources.NoDataNoLocateDataSource;
					break;
				case DataSetProviderException.ErrorCodes.DataSetProviderNotSpecifiedMainTable:
					message = CommonResources.DataSetProviderNotSpecifiedMainTable;
					break;
				case DataSetProviderException.ErrorCodes.DataSetProviderNoData:
					message = CommonResources.DataSetProviderNoData;
					break;
				default:
					message = dataSetException.Message;
					break;
			}

			return message;
		}

		private static string GetObjectProviderError(ObjectProviderException objectException)
		{
			string message;
			// CommandTextInvalid is the only case here that reads a data entry: it quotes the
			// offending "CommandText".
			switch (objectException.ErrorCode)
			{
				case ObjectProviderException.ErrorCodes.ObjectProviderNoDataNoLocateDataSource:
					message = CommonResources.NoDataNoLocateDataSource;
					break;
				case ObjectProviderException.ErrorCodes.ObjectProviderDoesNotSupportIEnumerable:
					message = CommonResources.ObjectProviderDoesNotSupportIEnumerable;
					break;
				case ObjectProviderException.ErrorCodes.ObjectProviderCommandTextInvalid:
					message = String.Format(CommonResources.ObjectProviderCommandTextInvalid, objectException.Data["CommandText"]);
					break;
				case ObjectProviderException.ErrorCodes.ObjectProviderNoData:
					message = CommonResources.ObjectProviderNoData;
					break;
				default:
					message = objectException.Message;
					break;
			}

			return message;
		}

		private static string GetXmlDataProviderError(XmlDataProviderException xmlException)
		{
			string message;
			// Three cases pull detail from the exception's Data entries ("Uri", "Key", "Symbol");
			// the rest use fixed resource text.
			switch (xmlException.ErrorCode)
			{
				case XmlDataProviderException.ErrorCodes.ResourceNotFound:
					message = String.Format(CommonResources.ResourceNotFound, xmlException.Data["Uri"]);
					break;
				case XmlDataProviderException.ErrorCodes.NoDataNoLocator:
					message = CommonResources.NoDataNoLocateDataSource;
					break;
				case XmlDataProviderException.ErrorCodes.DataSourceIsNotAccessible:
					message = CommonResources.XmlDataSourceIsNotAccessible;
					break;
				case XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
					message = CommonResources.CommandTextIsEmpty;
					break;
				case XmlDataProviderException.ErrorCodes.InvalidXmlDataInConnectionString:
					message = CommonResources.InvalidDataInConnectionString;
					break;
				case XmlDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
					message = String.Format(CommonResources.InvalidKeyInConnectionString, xmlException.Data["Key"]);
					break;
				case XmlDataProviderException.ErrorCodes.UnexpectedSymbolInConnectionString:
					message = String.Format(CommonResources.UnexpectedSymbolInConnectionString, xmlException.Data["Symbol"]);
					break;
				case XmlDataProviderException.ErrorCodes.UnexpectedEndOfNodeInConnectionString:
					message = CommonResources.UnexpectedEndOfNode;
					break;
				default:
					message = xmlException.Message;
					break;
			}

			return message;
		}

		private static string GetJsonDataProviderError(JsonDataProviderException jsonException)
		{
			string message;
			switch (jsonException.ErrorCode)
			{
				case JsonDataProviderException.ErrorCodes.InvalidJson:
					message = CommonResources.InvalidJsonData;
					break;
				case JsonDataProviderException.ErrorCodes.InvalidJsonPath:
					message = GetErrorMessageForInvalidJsonPath(jsonException);
					break;
				case JsonDataProviderException.ErrorCodes.CommandTextIsEmpty:
					message = CommonResources.CommandTextIsEmpty;
					break;
				case JsonDataProviderException.ErrorCodes.JsonDataSourceNotFound:
					message = CommonResources.JsonDataSourceNotFound;
					break;
				case JsonDataProviderException.ErrorCodes.NoDataNoLocateDataSource:
					message = CommonResources.NoDataNoLocateDataSource;
					break;
				case JsonDataProviderException.ErrorCodes.JsonDataSourceIsNotAccessible:
					message = CommonResources.JsonDataCannotBeRead;
					break;
				case JsonDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
					message = String.Format(CommonResources.InvalidKeyInConnectionString, jsonException.Data["Key"]);
					break;
				default:
					message = jsonException.Message;
					break;
			}

			return message;
		}

		/// <summary>
		/// Falls back to the generic InvalidJsonPath text unless the inner exception is a
		/// JsonPathException with one of the two recognised codes.
		/// </summary>
		private static string GetErrorMessageForInvalidJsonPath(JsonDataProviderException jsonException)
		{
			var defaultMessage = CommonResources.InvalidJsonPath;

			if (!(jsonException.InnerException is JsonPathException innerException))
			{
				return defaultMessage;
			}

			switch (innerException.ErrorCode)
			{
				case JsonPathException.ErrorCodes.UnexpectedEndOfJson:
					return CommonResources.UnexpectedEndOfJsonPath;
				case JsonPathException.ErrorCodes.UnexpectedSymbolInJsonPath:
					return GetErrorMessageForUnexpectedSymbolInJsonPath(innerException, defaultMessage);
				default:
					return defaultMessage;
			}
		}

		/// <summary>
		/// Only the first recorded symbol is reported: Symbols {'$', '.'} yields the template
		/// filled with '$', and an empty array or a missing key yields the default text.
		/// </summary>
		private static string GetErrorMessageForUnexpectedSymbolInJsonPath(JsonPathException exception, string defaultMessage)
		{
			if (exception.Data?.Contains("Symbols") != true)
			{
				return defaultMessage;
			}

			var symbols = exception.Data["Symbols"] as char[];
			return symbols.Length > 0 
				? String.Format(CommonResources.UnexpectedSymbolInJsonPath, symbols[0]) 
				: defaultMessage;
		}

		/// <summary>
		/// Returns Invalid when no command can be created, when names repeat, or when the result
		/// has no columns. A successful run for a provider listed in CannotDetermineFieldsProviders
		/// reports ValidWithoutFields rather than Valid. Every exception becomes a result rather
		/// than propagating.
		/// </summary>
		protected override QueryValidation ValidateQuery(DataSource dataSource, Query query, Credentials credentials, ISynchronizeInvoke invoker)
		{
			// Declared outside the try so the finally block can close it on every return path,
			// including the early returns inside the using blocks.
			DbConnection connection = null;
			try
			{
				var connectionProperties = GetConnectionProperties(dataSource);
                var dbQuery = query.Evaluate(Evaluator);

                using (var cmd = ConnectionProvider.CreateCommand(connectionProperties, dbQuery, credentials))
				{
					if (cmd == null)
					{
						var message = string.Format(CommonResources.FailedToCreateCommandForDataProvider, dataSource.ConnectionProperties.DataProvider);
						return new QueryValidation(
							QueryValidationResult.Invalid,
							message,
							invoker);
					}

					// Throwing here sends control to the catch below, which turns the problem into
					// an Invalid result carrying the message.
					connection = cmd.Connection ?? throw new InvalidOperationException("Connection property of DB command is not initialized.");
					connection.Open();

					// SingleRow limits what is fetched; the field names and count are available
					// before any row is read.
					using (var dr = cmd.ExecuteReader(CommandBehavior.SingleRow))
					{
						// The check ignores case, so columns "Name" and "name" are reported once
						// as "NAME".
						string[] duplicateFields = GetDuplicateFieldNames(dr).ToArray();
						if (duplicateFields.Length != 0)
						{
							var message = string.Format(CommonResources.QueryHasDuplicateFields, string.Join(", ", duplicateFields));
							return new QueryValidation(
								QueryValidationResult.Invalid,
								message,
								invoker);
						}

						if (dr.FieldCount == 0)
						{
							var message = CommonResources.InvalidQuery;
							return new QueryValidation(
								QueryValidationResult.Invalid,
								message,
								invoker);
						}

						// Reading the one row lets failures that appear only while fetching data
						// land in the catch below.
						dr.Read();
					}

					// Matched against the raw provider name with exact, case-sensitive comparison,
					// unlike the case-insensitive checks in the catch block.
					if (CannotDetermineFields(dataSource.ConnectionProperties.DataProvider))
					{
						return new QueryValidation(QueryValidationResult.ValidWithoutFields);
					}

					return new QueryValidation(
							QueryValidationResult.Valid);
				}
			}
			catch (Exception exception)
			{
				// Any data error from the EXCEL provider gets one fixed message instead of the
				// exception text.
				if (exception is DataException &&
				    dataSource.ConnectionProperties.DataProvider.Equals("EXCEL",
					    StringComparison.InvariantCultureIgnoreCase))
				{
					return new QueryValidation(
						QueryValidationResult.Invalid,
						CommonResources.InvalidDataSetQueryErrorMessage,
						invoker);
				}
				// For JSON, a failure is tolerated when the command text is an expression rather
				// than a constant; the query is then reported valid without fields.
				if (dataSource.ConnectionProperties.DataProvider.Equals("JSON",
					    StringComparison.InvariantCultureIgnoreCase)
				    && query.CommandText != null && !query.CommandText.IsConstant)
				{
					return new QueryValidation(QueryValidationResult.ValidWithoutFields);
				}
				return new QueryValidation(
					QueryValidationResult.Invalid,
					ErrorExecutingQueryMessage(exception),
					invoker);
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
		/// JSON exceptions get their mapped provider text, and a DataException is matched by its
		/// runtime type name "ExcelDataProviderException" rather than by type. Everything else,
		/// including a wrapping DataSourceException passed from Execute, uses its own Message, and
		/// a null exception yields the template with empty text.
		/// </summary>
		public static string ErrorExecutingQueryMessage(Exception exception)
		{
			var message = CommonResources.ErrorExecutingQueryMessage;
			switch (exception)
			{
				case JsonDataProviderException jsonException:
					var error = GetJsonDataProviderError(jsonException);
					return String.Format(message, error);
				case DataException dataException when dataException.GetType().Name == "ExcelDataProviderException":
					string bindingExceptionMessage;
					switch (dataException.Data["ErrorCode"] as string)
					{
						case "SourceNotFound":
							bindingExceptionMessage = String.Format(CommonResources.ExcelDataSourceNotFound, dataException.Data["Source"]);
							break;
						default:
							bindingExceptionMessage = dataException.Message;
							break;
					}
					return String.Format(message, bindingExceptionMessage);
				default:
					message = string.Format(message, exception?.Message ?? "");
					break;
			}
			return message;
		}

		public static string ErrorParsingConnectionMessage(string message)
		{
			return String.Format(CommonResources.ErrorParsingConnectionMessage, message ?? "");
		}

		/// <summary>
		/// Returns true to mean "invalid". A blank provider or a null string counts as invalid, and
		/// only the exact names JSON, XML and CSV are inspected. For every other provider the
		/// method answers false.
		/// </summary>
		private bool CheckInvalidExpressionInConnectionString(string dataProvider, ExpressionInfo connectionString)
		{
			if (string.IsNullOrWhiteSpace(dataProvider) || connectionString == null)
			{
				return true;
			}

			if (dataProvider != "JSON" && dataProvider != "XML" && dataProvider != "CSV")
			{
				return false;
			}

			// Without an evaluator service only the expression's own validity is checked; with
			// one, both checks must pass.
			var expressionEvaluatorService = _serviceProvider.FindService<GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService>();
			if (expressionEvaluatorService == null)
			{
				return !connectionString.IsValid();
			}

			return !expressionEvaluatorService.IsValid(connectionString) || !connectionString.IsValid();
		}

		/// <summary>
		/// The query's command text is treated as a stored procedure name. The connection-string
		/// check happens before the try, so that NotSupportedException reaches the caller, while
		/// any later failure yields an empty list.
		/// </summary>
		public override ICollection<Extensibility.Data.IDataParameter> GetParameters(DataSource dataSource, Query query,
			Credentials credentials)
		{
			var connectionProperties = GetConnectionProperties(dataSource);
			if (connectionProperties == null)
			{
				throw new NotSupportedException("Connection string is not specified.");
			}

			try
			{
				return GetStoredProcedureParameters(connectionProperties, (string)query.CommandText, credentials, query.Timeout)?.Select(p => new DataParameter(p.ParameterName, p.Value)).ToArray();
			}
			catch (Exception)
			{
				return new List<Extensibility.Data.IDataParameter>();
			}
		}

		/// <summary>
		/// Follows the ADO.NET pattern in which a command builder type exposes a public static
		/// DeriveParameters(command), such as SqlCommandBuilder. When the builder or that method is
		/// absent, an empty sequence is returned.
		/// </summary>
		private IEnumerable<DbParameter> GetStoredProcedureParameters(ConnectionProperties connectionProperties, string spName,
			Credentials credentials, int? timeout)
		{
			using (var connection = ConnectionProvider.CreateConnection(connectionProperties, credentials))
			{
				// DeriveParameters queries the server, so the connection must be open before the
				// builder is invoked.
				connection.Open();
				using (var cmd = connection.CreateCommand())
				{
					cmd.CommandText = spName;
					cmd.CommandType = CommandType.StoredProcedure;
					if (timeout.HasValue)
					{
						cmd.CommandTimeout = timeout.Value;
					}
					var builder = ConnectionProvider.CreateCommandBuilder(connectionProperties.DataProvider);
					if (builder != null)
					{
						var method = builder.GetType()
							.GetMethod("DeriveParameters", BindingFlags.Public | BindingFlags.Static);
						if (method != null)
						{
							try
							{
								method.Invoke(null, new object[] { cmd });
							}
							catch (TargetInvocationException e)
							{
								// Reflection wraps the provider's exception; rethrowing the inner
								// one lets the caller see the provider's own error.
								throw e.InnerException ?? e;
							}

							// Drops any parameter whose name contains "RETURN_VALUE" (for example
							// "@RETURN_VALUE"), comparing ordinally and case-sensitively. ToList
							// materialises the result before the command and connection are
							// disposed.
							return cmd.Parameters.OfType<DbParameter>()
								.Where(x =>
									x.ParameterName != null && x.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0)
								.ToList();
						}
					}
				}
			}

			return Enumerable.Empty<DbParameter>();
		}

		/// <summary>
		/// Builds the connection properties from the data source with help from the service
		/// provider, then resolves their expressions with the evaluator.
		/// </summary>
		private ConnectionProperties GetConnectionProperties(DataSource dataSource)
		{
			return dataSource.GetConnectionProperties(_serviceProvider)
				.Evaluate(Evaluator);
		}

		private static bool CannotDetermineFields(string dataprovider)
		{
			return CannotDetermineFieldsProviders.Contains(dataprovider);
		}

		/// <summary>
		/// The sequence is deferred and reads from the reader, so it must be enumerated while the
		/// reader is open, as ValidateQuery does with ToArray.
		/// </summary>
		private static IEnumerable<string> GetDuplicateFieldNames(System.Data.IDataReader reader)
		{
			return Enumerable.Range(0, reader.FieldCount)
				.Select(reader.GetName)
				.GroupBy(x => x.ToUpper())
				.Where(g => g.Count() > 1)
				.Select(y => y.Key);
		}

		/// <summary>
		/// Translates DataSourceException codes into plain exceptions with formatted messages; any
		/// other exception type propagates unchanged. An empty message on UnableToCreateConnection
		/// falls back to a fixed English text.
		/// </summary>
		public override Extensibility.Data.DataTable Execute(DataSource dataSource, Credentials credentials, Query query, CommandBehavior commandBehavior, int previewLimit)
		{
			var connectionProperties = GetConnectionProperties(dataSource);
			if (connectionProperties == null)
			{
				throw new NotSupportedException("Connection string is not specified.");
			}

			try
			{
				return ExecuteQuery(connectionProperties, query, credentials, commandBehavior, previewLimit);
			}
			catch (DataSourceException exception)
			{
				if (exception.Code == DataSourceException.Codes.UnableToCreateConnection)
				{
					throw new Exception(ErrorOpeningConnectionMessage(String.IsNullOrEmpty(exception.Message) ? "Unable to create connection" : exception.Message));
				}

				if (exception.Code == DataSourceException.Codes.UnableToOpenConnection)
				{
					throw new Exception(ErrorOpeningConnectionMessage(exception));
				}

				if (exception.Code == DataSourceException.Codes.ExecuteQueryError)
				{
					throw new Exception(ErrorExecutingQueryMessage(exception));
				}

				switch (exception.Code)
				{
					default:
						throw new Exception(exception.Message);
				}
			}
		}

		/// <summary>
		/// The query and the connection properties are evaluated here again, even though Execute
		/// already evaluated the properties. With wrapException false, the original exception is
		/// rethrown instead of being wrapped as ExecuteQueryError.
		/// </summary>
		private Extensibility.Data.DataTable ExecuteQuery(ConnectionProperties connectionProperties, Query query, Credentials credentials,
			CommandBehavior commandBehavior, int previewLimit, bool wrapException = true)
		{
			var dbQuery = query.Evaluate(Evaluator);
			var connectProperties = connectionProperties.Evaluate(Evaluator);

			using (var command = ConnectionProvider.CreateCommand(connectProperties, dbQuery, credentials))
			{
				// The open happens before the try, so an opening failure leaves this method
				// unwrapped and is not tagged ExecuteQueryError.
				command.Connection.Open();

				try
				{
					using (var reader = command.ExecuteReader(commandBehavior))
					{
						// previewLimit is passed through to the helper that copies reader rows
						// into the returned table.
						return DataSourceHelper.ReadDataTable(reader, previewLimit);
					}
				}
				catch (Exception ex)
				{
					if (wrapException)
					{
						throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
					}
					throw;
				}
				finally
				{
					command.Connection.Close();
				}
			}
		}

		/// <summary>
		/// Checks run in order: expression validity, presence of a connection string,
		/// provider-specific string validation, and finally an actual connection open. A provider
		/// that yields no connection gives NoConnection. Any exception, including those thrown by
		/// ValidateConnectionString, becomes Invalid with an opening-connection message.
		/// </summary>
		protected override DataSourceValidation ValidateDataSource(DataSource dataSource, Credentials credentials,
			ISynchronizeInvoke invoker, bool checkRemoteData)
		{
			DbConnection connection = null;
			try
			{
				// Uses the raw, unevaluated properties; a null ConnectionProperties passes a null
				// provider, which the helper reports as invalid.
				if (CheckInvalidExpressionInConnectionString(dataSource.ConnectionProperties?.DataProvider,
					dataSource.ConnectionProperties?.ConnectString))
				{
					return new DataSourceValidation(DataSourceValidationResult.Invalid, CommonResources.InvalidExpressionInConnectionString, invoker);
				}

				var connectionProperties = GetConnectionProperties(dataSource);
				if (connectionProperties.ConnectString == null)
				{
					return new DataSourceValidation(DataSourceValidationResult.Invalid,
						ErrorParsingConnectionMessage(null), invoker);
				}

				// checkRemoteData is passed on and, among the providers, only the JSON check uses
				// it.
				var validateConnectionStringResult = ValidateConnectionString(connectionProperties.DataProvider,
					(string)connectionProperties.ConnectString, checkRemoteData);
				if (!validateConnectionStringResult.IsValid)
				{
					return new DataSourceValidation(DataSourceValidationResult.Invalid,
						validateConnectionStringResult.Message, invoker);
				}

				connection = ConnectionProvider.CreateConnection(connectionProperties, credentials);
				if (connection == null)
				{
					return new DataSourceValidation(DataSourceValidationResult.NoConnection);
				}

				connection.Open();
				return new DataSourceValidation(DataSourceValidationResult.Valid);
			}
			catch (Exception exception)
			{
				var error = ErrorOpeningConnectionMessage(exception);
				return new DataSourceValidation(DataSourceValidationResult.Invalid, error, invoker);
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
		/// Providers are matched by exact upper-case name, and any other provider is accepted
		/// without checks. Unlike the validators, a blank provider or a null string throws rather
		/// than returning an invalid result.
		/// </summary>
		public override ValidateConnectionStringResult ValidateConnectionString(string dataProvider, string connectionString, bool checkRemoteData)
		{
			if (string.IsNullOrWhiteSpace(dataProvider))
			{
				throw new ArgumentNullException(nameof(dataProvider));
			}

			if (connectionString == null)
			{
				throw new ArgumentNullException(nameof(connectionString));
			}

			bool isValid;
			string message;

			switch (dataProvider)
			{
				case "JSON":
					(isValid, message) = ValidateJsonConnectionString((ExpressionInfo)connectionString, checkRemoteData);
					break;
				case "XML":
					(isValid, message) = ValidateXmlConnectionString((ExpressionInfo)connectionString);
					break;
				case "CSV":
					(isValid, message) = ValidateCsvConnectionString(connectionString);
					break;
				default:
					(isValid, message) = (true, null);
					break;
			}

			return new ValidateConnectionStringResult(isValid, message);
		}

		/// <summary>
		/// Signals problems by throwing. Inline data is accepted when it parses as XML. A relative
		/// or file location must resolve through the resource locator or exist on disk, and an HTTP
		/// or HTTPS location must answer a GET with 200. An absolute XSLT location is then checked
		/// the same way.
		/// </summary>
		internal void ValidateXmlConnectionString(XmlConnectionString connectionString)
		{
			if (connectionString == null)
			{
				throw new ArgumentNullException(nameof(connectionString));
			}

			// Sends a blocking GET; only status 200 counts as reachable. A transport failure is
			// rethrown as an exception carrying the opening-connection message.
			Func<string, bool> checkStatusCodes = url =>
			{
				try
				{
					using (var client = new HttpClient())
					using (var message = client.GetAsync(url).ConfigureAwait(false).GetAwaiter().GetResult())
					{
						return message.StatusCode == HttpStatusCode.OK;
					}
				}
				catch (Exception exception)
				{
					throw new Exception(ErrorOpeningConnectionMessage(exception));
				}
			};

			// With no URI, inline data only has to load; parsing fails on malformed XML, and the
			// XSLT reference is not checked on this path.
			if (connectionString.Uri == null && connectionString.Data != null)
			{
				var xmlDocument = new XmlDocument();

				// DTDs are prohibited and no resolver is set, so loading never fetches external
				// documents.
				var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

				using (var reader = XmlReader.Create(new StringReader(connectionString.Data), settings))
				{
					xmlDocument.Load(reader);
				}
				
				return;
			}

			if (!Uri.TryCreate(connectionString.Uri, UriKind.Absolute, out var uri) || uri.IsFile)
			{
				if (uri == null)
				{
					// If the locator service is missing, the null-conditional chain yields null,
					// so the file is reported as not found.
					if (ResourceLocator?.GetResource(new GrapeCity.ActiveReports.ResourceInfo(connectionString.Uri, GrapeCity.ActiveReports.ResourceType.Xml)).Value == null)
					{
						throw new FileNotFoundException(DataBindingWizard.DataBindingWizardResources.XmlFileNotFound);
					}
				}
				else if (!File.Exists(uri.LocalPath))
				{
					throw new FileNotFoundException(DataBindingWizard.DataBindingWizardResources.XmlFileNotFound);
				}

				// Local sources return here, so their XSLT reference is never checked.
				return;
			}

			// Absolute locations with other schemes skip the reachability check and go straight to
			// the XSLT check.
			if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
			{
				if (!checkStatusCodes(connectionString.Uri))
				{
					throw new FileNotFoundException(DataBindingWizard.DataBindingWizardResources.XmlFileNotFound);
				}
			}

			// The XSLT reference is checked only when it is an absolute location.
			if (Uri.TryCreate(connectionString.XsltUri, UriKind.Absolute, out var xsltUri))
			{
				// A file XSLT must exist on disk; any other absolute scheme is fetched with the
				// same GET check.
				if (xsltUri.IsFile)
				{
					if (!File.Exists(xsltUri.LocalPath))
					{
						throw new FileNotFoundException(DataBindingWizard.DataBindingWizardResources.XsltFileNotFound);
					}
				}
				else if (!checkStatusCodes(connectionString.XsltUri))
				{
					throw new FileNotFoundException(DataBindingWizard.DataBindingWizardResources.XsltFileNotFound);
				}
			}
		}

		/// <summary>
		/// Every failure, including a blank string or a missing resource locator, is caught and
		/// turned into a message through ErrorOpeningConnectionMessage instead of propagating.
		/// </summary>
		internal (bool isValid, string errorMessage) ValidateCsvConnectionString(string connectionString)
		{
			var isValid = true;
			string errorMessage = null;

			try
			{
				if (String.IsNullOrWhiteSpace(connectionString))
				{
					throw new ArgumentNullException(nameof(connectionString));
				}

				var resourceProvider = new CsvFileResourceProvider(ResourceLocator ?? throw new InvalidOperationException("ResourceLocator is null"));
				var csvDataReader = new CsvDataReader(connectionString, resourceProvider.OpenRead);
				// The value is discarded; the read exists so that failures the reader raises while
				// resolving its columns land in the catch.
				_ = ((DbDataReader)csvDataReader).FieldCount;
			}
			catch (Exception ex)
			{
				isValid = false;
				errorMessage = ErrorOpeningConnectionMessage(ex);
			}

			return (isValid, errorMessage);
		}

		/// <summary>
		/// A string that cannot be parsed throws instead of returning invalid. Data validation runs
		/// first, and only then the schema. A schema location takes precedence over inline schema
		/// data, and only one of them is checked.
		/// </summary>
		private (bool isValid, string errorMessage) ValidateJsonConnectionString(ExpressionInfo connectionString, bool checkRemoteData)
		{
			var connectionStringParsed = JsonConnectionString.FromString((string)connectionString);
			if (connectionStringParsed == null)
			{
				throw new ArgumentNullException(nameof(connectionString));
			}

			var parameters = new QueryParameters(connectionStringParsed.Uri,
				connectionStringParsed.Method,
				connectionStringParsed.Headers,
				connectionStringParsed.Body,
				connectionStringParsed.Data);

			// Starts invalid, so the result stays invalid with an empty message unless the
			// validator calls the success callback.
			bool isValid = false;
			string errorMessage = string.Empty;
			JsonValidator.ValidateQuery(
				parameters, 
				message => errorMessage = message, 
				() => isValid = true,
				ResourceLocator,
				false,
				checkRemoteData);

			if (!isValid)
			{
				return (isValid, errorMessage);
			}

			if (!String.IsNullOrWhiteSpace(connectionStringParsed?.SchemaUri?.Trim()))
			{
				isValid = JsonValidator.SchemaValidator.ValidateSchemaResourceFile(ResourceLocator, connectionStringParsed.SchemaUri, out errorMessage);
				return (isValid, errorMessage);
			}

			if (!String.IsNullOrWhiteSpace(connectionStringParsed?.SchemaData))
			{
				isValid = JsonValidator.SchemaValidator.ValidateSchemaData(connectionStringParsed?.SchemaData, out errorMessage);
				return (isValid, errorMessage);
			}

			return (true, string.Empty);
		}

		/// <summary>
		/// Wraps the throwing overload and converts any exception into an opening-connection
		/// message with isValid false.
		/// </summary>
		private (bool isValid, string errorMessage) ValidateXmlConnectionString(ExpressionInfo connectionString)
		{
			var errorMessage = (string)null;
			var isValid = true;

			try
			{
				ValidateXmlConnectionString(XmlConnectionString.FromString((string)connectionString));
			}
			catch (Exception exception)
			{
				errorMessage = ErrorOpeningConnectionMessage(exception);
				isValid = false;
			}

			return (isValid, errorMessage);
		}
    }
}

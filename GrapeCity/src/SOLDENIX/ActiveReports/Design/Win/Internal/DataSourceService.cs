/*
 * Runs designer queries and schema discovery against data providers, and checks XML, CSV and JSON
 * connection strings. Query text, connection strings and parameters first go through the
 * expression evaluator into new model copies. The copies then pass to the providers factory, which
 * builds the command that is opened, read and closed. The factory, evaluator and resource locator
 * are set once by the chained constructors and shared by all instance methods. Failures during
 * execution or schema reads are mostly rethrown as DataSourceException with the ExecuteQueryError
 * code.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;
using DataColumn = GrapeCity.ActiveReports.Extensibility.Data.DataColumn;
using DataRow = GrapeCity.ActiveReports.Extensibility.Data.DataRow;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IDbCommandParametersAdapter = GrapeCity.ActiveReports.Core.Rendering.Data.IDbCommandParametersAdapter;
	using IDataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory;
	using CommandParameter = GrapeCity.ActiveReports.Core.Rendering.Data.CommandParameter;
	using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
	internal class DataSourceService
	{
		/// <summary>
		/// Schema result that exposes a fixed array of fields as a read-only list.
		/// </summary>
		protected sealed class QuerySchema : DataSchemaResult
		{
			public System.Collections.ObjectModel.ReadOnlyCollection<SchemaField> Fields
			{
				get;
				private set;
			}

			/// <summary>
			/// Each access builds a new read-only collection over a copy of Fields, so callers
			/// cannot change the stored list.
			/// </summary>
			System.Collections.ObjectModel.ReadOnlyCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> ISchemaModel.Fields => new System.Collections.ObjectModel.ReadOnlyCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>(Fields.ToArray());
			/// <summary>
			/// Forwards to the ISchemaModel implementation so both interfaces report the same
			/// fields.
			/// </summary>
			System.Collections.ObjectModel.ReadOnlyCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView.Fields => ((ISchemaModel)this).Fields;
			public QuerySchema(SchemaField[] fields)
			{
				Fields = new System.Collections.ObjectModel.ReadOnlyCollection<SchemaField>(fields);
			}
		}

		/// <summary>
		/// Name and CLR type of one result column, as read from reader metadata.
		/// </summary>
		protected class ColumnInfo : SchemaField
		{
			public string Name
			{
				get;
				private set;
			}

			public System.Type DataType
			{
				get;
				private set;
			}

			public ColumnInfo(string name, System.Type dataType)
			{
				Name = name;
				DataType = dataType;
			}
		}

		/// <summary>
		/// Column whose values are nested readers; Fields holds the child schema, which is empty
		/// when the outer result had no row to read.
		/// </summary>
		protected sealed class NestedColumnInfo : ColumnInfo, SchemaGroupField
		{
			public System.Collections.Generic.IReadOnlyCollection<SchemaField> Fields
			{
				get;
			}

			public NestedColumnInfo(string name, System.Type dataType, System.Collections.Generic.IReadOnlyCollection<SchemaField> fields) : base(name, dataType)
			{
				Fields = fields;
			}
		}

		/// <summary>
		/// Compared with ConnectionProperties.DataProvider in GetQuerySchema to pick the reader
		/// behavior used by GetSchema.
		/// </summary>
		internal static string OleDbProvider = "OLEDB";

		private readonly IDataProvidersFactory _factory;

		private readonly IExpressionEvaluatorService _evaluatorService;

		private readonly ResourceLocator _resourceLocator;

		/// <summary>
		/// The chain runs the evaluator constructor first, then sets the factory, then the locator;
		/// a null locator is passed on as null to the factory and the validators.
		/// </summary>
		public DataSourceService(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService, ResourceLocator resourceLocator = null)
			: this(factory, evaluatorService)
		{
			_resourceLocator = resourceLocator;
		}

		internal DataSourceService(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService)
			: this(evaluatorService)
		{
			_factory = factory;
		}

		/// <summary>
		/// Null credentials map to LoginPasswordCredentials.Empty; otherwise Item1 is the login and
		/// Item2 the password.
		/// </summary>
		private static LoginPasswordCredentials ToCredentials(Tuple<string, string> credentials)
		{
			return credentials == null ? LoginPasswordCredentials.Empty : new LoginPasswordCredentials(credentials.Item1, credentials.Item2);
		}

		internal DataSourceService(IExpressionEvaluatorService evaluatorService)
		{
			// A null evaluator is replaced by a default one, so the lambdas handed to the factory
			// can call Evaluate directly.
			_evaluatorService = evaluatorService ?? ReportEval.MakeEvaluator(null);
		}

		/// <summary>
		/// Evaluates the query and connection, builds the command, and copies up to maxRows rows
		/// into a DataTable. Open is called before the try block, so an exception from it
		/// propagates unwrapped and is not followed by Close.
		/// </summary>
		public DataTable ExecuteQuery(PageReportModel.ConnectionProperties connectionProperties, PageReportModel.Query query, Tuple<string, string> credentials, CommandBehavior behavior, int maxRows, bool wrapExceptions = true)
		{
			PageReportModel.Query evaluatedQuery = EvaluateQuery(query);
			PageReportModel.ConnectionProperties evaluatedConnection = EvaluateConnectionProperties(connectionProperties);
			DbCommand dbc = _factory.CreateCommand(evaluatedConnection, evaluatedQuery, (ExpressionInfo expression) => _evaluatorService.Evaluate(expression), null, _resourceLocator, ToCredentials(credentials), null);
			dbc.Connection.Open();
			try
			{
				List<DataColumn> columns = new List<DataColumn>();
				List<DataRow> rows = new List<DataRow>();
				using (DbDataReader dbDataReader = dbc.ExecuteReader(behavior))
				{
					int rowCount = 0;
					// Read runs before the limit checks, so the reader advances once past the last
					// kept row. Example: maxRows 2 over five rows reads three times and returns
					// two rows; maxRows 0 returns no rows.
					while (dbDataReader.Read() && maxRows > 0 && rowCount < maxRows)
					{
						List<object> values = new List<object>();
						for (int i = 0; i < dbDataReader.FieldCount; i++)
						{
							// Column metadata is captured only while the first row is being built.
							if (rows.Count == 0)
							{
								string name = dbDataReader.GetName(i);
								// A null field type falls back to object; the column stores the
								// type's full name, such as "System.Int32".
								Type fieldType = dbDataReader.GetFieldType(i) ?? typeof(object);
								columns.Add(new DataColumn(name, fieldType.ToString()));
							}
							values.Add(dbDataReader.GetValue(i));
						}
						rows.Add(new DataRow(values.ToArray()));
						rowCount++;
					}
					// When no row was read, because the result was empty or maxRows was not
					// positive, columns come from reader metadata instead.
					if (columns.Count == 0)
					{
						columns.AddRange(from column in GetColumnsFromSingleResultReader(dbDataReader)
							select new DataColumn(column.Name, column.DataType.ToString()));
					}
				}
				return new DataTable(columns, rows);
			}
			catch (Exception innerException) when (wrapExceptions)
			{
				// Runs only when wrapExceptions is true; otherwise the original exception
				// propagates, and the connection is closed in both cases.
				throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, innerException);
			}
			finally
			{
				dbc.Connection.Close();
			}
		}

		/// <summary>
		/// Evaluation happens inside the try block, so an invalid-expression DataSourceException is
		/// wrapped again under ExecuteQueryError.
		/// </summary>
		public DataSchemaResult GetQuerySchema(PageReportModel.ConnectionProperties connectionProperties, PageReportModel.Query query, Tuple<string, string> credentials)
		{
			DbCommand dbCommand = null;
			try
			{
				PageReportModel.ConnectionProperties evaluatedConnection = EvaluateConnectionProperties(connectionProperties);
				PageReportModel.Query evaluatedQuery = EvaluateQuery(query);
				dbCommand = _factory.CreateCommand(evaluatedConnection, evaluatedQuery, (ExpressionInfo expression) => _evaluatorService.Evaluate(expression), null, _resourceLocator, ToCredentials(credentials), null);
				dbCommand.Connection.Open();
				// The OLE DB check reads the unevaluated properties; the evaluated copy carries
				// the same DataProvider.
				return GetSchema(dbCommand, connectionProperties.DataProvider == OleDbProvider);
			}
			catch (TypeInitializationException)
			{
				// Type-initialization and file-load failures propagate unchanged instead of
				// becoming a DataSourceException.
				throw;
			}
			catch (FileLoadException)
			{
				throw;
			}
			catch (Exception innerException)
			{
				throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, innerException);
			}
			finally
			{
				// dbCommand is still null when evaluation or command creation failed, leaving no
				// connection to close.
				if (dbCommand != null)
				{
					dbCommand.Connection.Close();
				}
			}
		}

		/// <summary>
		/// Returns the source unchanged when there is no text to evaluate. Otherwise it returns a
		/// copy with evaluated text and evaluated parameters; a null evaluation result yields null
		/// CommandText.
		/// </summary>
		internal PageReportModel.Query EvaluateQuery(PageReportModel.Query source)
		{
			if (_evaluatorService == null || source == null || source.CommandText == null)
			{
				return source;
			}
			if (!_evaluatorService.IsValid(source.CommandText))
			{
				// The message-only constructor gives this exception the General code.
				throw new DataSourceException(ReportSmartPanel.ExpressionValueIsNotValidText);
			}
			PageReportModel.Query query = new PageReportModel.Query
			{
				CommandText = _evaluatorService.Evaluate(source.CommandText)?.ToString(),
				CommandType = source.CommandType,
				DataSourceName = source.DataSourceName,
				Timeout = source.Timeout
			};
			if (source.QueryParameters != null && source.QueryParameters.Count > 0)
			{
				IEnumerable<PageReportModel.QueryParameter> value = EvaluateQueryParameters(source.QueryParameters);
				query.QueryParameters.AddRange(value);
			}
			return query;
		}

		/// <summary>
		/// Returns a copy with an evaluated connect string and the other settings carried over, or
		/// the source itself when there is nothing to evaluate.
		/// </summary>
		internal PageReportModel.ConnectionProperties EvaluateConnectionProperties(PageReportModel.ConnectionProperties source)
		{
			if (_evaluatorService == null || source == null || source.ConnectString == null)
			{
				return source;
			}
			if (!_evaluatorService.IsValid(source.ConnectString))
			{
				throw new DataSourceException(ReportSmartPanel.ExpressionValueIsNotValidText);
			}
			return new PageReportModel.ConnectionProperties
			{
				ConnectString = _evaluatorService.Evaluate(source.ConnectString)?.ToString(),
				IntegratedSecurity = source.IntegratedSecurity,
				ConnectStringType = source.ConnectStringType,
				DataProvider = source.DataProvider,
				Prompt = source.Prompt
			};
		}

		public static DataSchemaResult GetSchema(IDbCommand command, bool isOleDb)
		{
			// An OLE DB command that has parameters reads with SingleResult; every other command
			// uses SingleRow. Example: OLE DB with no parameters uses SingleRow.
			CommandBehavior behavior = (isOleDb && command.Parameters.Count > 0) ? CommandBehavior.SingleResult : CommandBehavior.SingleRow;
			using (IDataReader reader = command.ExecuteReader(behavior))
			{
				return new QuerySchema(GetColumnsFromSingleResultReader(reader));
			}
		}

		/// <summary>
		/// Derives stored procedure parameters through the provider's command builder. It returns
		/// an empty sequence when there is no builder or no public static DeriveParameters method
		/// on its runtime type.
		/// </summary>
		public IEnumerable<DbParameter> GetStoredProcedureParameters(PageReportModel.ConnectionProperties connectionProperties, string procedureName, Tuple<string, string> credentials, int? timeout)
		{
			using (DbConnection dbConnection = _factory.CreateConnection(connectionProperties, (ExpressionInfo expression) => _evaluatorService.Evaluate(expression), ToCredentials(credentials), _resourceLocator, null))
			{
				dbConnection.Open();
				using (DbCommand dbCommand = dbConnection.CreateCommand())
				{
					dbCommand.CommandText = procedureName;
					dbCommand.CommandType = CommandType.StoredProcedure;
					if (timeout.HasValue)
					{
						dbCommand.CommandTimeout = timeout.Value;
					}
					DbCommandBuilder dbCommandBuilder = _factory.GetFactory(connectionProperties.DataProvider).CreateCommandBuilder();
					if (dbCommandBuilder != null)
					{
						MethodInfo method = dbCommandBuilder.GetType().GetMethod("DeriveParameters", BindingFlags.Static | BindingFlags.Public);
						if (method != null)
						{
							try
							{
								method.Invoke(null, new DbCommand[1] { dbCommand });
							}
							catch (TargetInvocationException ex)
							{
								// Unwraps the reflection wrapper so callers see the provider's own
								// exception.
								throw ex.InnerException ?? ex;
							}
							// Drops parameters with null names or names containing RETURN_VALUE
							// (ordinal, case-sensitive). ToList materializes the result before the
							// command and connection are disposed.
							return dbCommand.Parameters.OfType<DbParameter>().Where((DbParameter parameter) => parameter.ParameterName != null && parameter.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0).ToList();
						}
					}
				}
			}
			return Enumerable.Empty<DbParameter>();
		}

		/// <summary>
		/// Inline data with no Uri is only parsed; a null resolver keeps external references in it
		/// from being fetched.
		/// </summary>
		internal void ValidateXmlConnectionString(XmlConnectionString connectionString)
		{
			if (connectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}
			if (connectionString.Uri == null && connectionString.Data != null)
			{
				new XmlDocument { XmlResolver = null }.LoadXml(connectionString.Data);
				return;
			}
			// Returns true only for an HTTP 200 response; any failure becomes a plain Exception
			// carrying just the message.
			Func<string, bool> func = delegate(string url)
			{
				WebRequest webRequest = WebRequest.Create(url);
				try
				{
					using (HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse())
					{
						return httpWebResponse.StatusCode == HttpStatusCode.OK;
					}
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message);
				}
			};
			// A relative location is looked up through the resource locator; with no locator the
			// null-conditional chain yields null and the file counts as missing. An absolute file
			// URI is checked on disk, and both cases return before the XSLT check.
			if (!Uri.TryCreate(connectionString.Uri, UriKind.Absolute, out var result) || result.IsFile)
			{
				if (result == null)
				{
					if (_resourceLocator?.GetResource(new ResourceInfo(connectionString.Uri, ResourceType.DataFile)).Value == null)
					{
						throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
					}
				}
				else if (!File.Exists(result.LocalPath))
				{
					throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
				}
				return;
			}
			// Absolute URIs with schemes other than HTTP or HTTPS are accepted without a request.
			if (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps)
			{
				if (!func(connectionString.Uri))
				{
					throw new FileNotFoundException(DataBindingWizardResources.XmlFileNotFound);
				}
			}
			// The XSLT location is checked only when XsltUri is an absolute location.
			if (!Uri.TryCreate(connectionString.XsltUri, UriKind.Absolute, out var uri))
			{
				return;
			}
			if (uri.IsFile)
			{
				if (!File.Exists(uri.LocalPath))
				{
					throw new FileNotFoundException(DataBindingWizardResources.XsltFileNotFound);
				}
			}
			else if (!func(connectionString.XsltUri))
			{
				throw new FileNotFoundException(DataBindingWizardResources.XsltFileNotFound);
			}
		}

		/// <summary>
		/// Every failure, including missing arguments, is reported as (false, message) rather than
		/// thrown.
		/// </summary>
		internal (bool, string) ValidateCsvConnectionString(string connectionString)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(connectionString))
				{
					throw new ArgumentNullException("connectionString");
				}
				if (_resourceLocator == null)
				{
					throw new ArgumentNullException("_resourceLocator");
				}
				CsvFileResourceProvider csvFileResourceProvider = new CsvFileResourceProvider(_resourceLocator);
				// Reading FieldCount is what exercises the connection string; its value is
				// discarded.
				_ = new CsvDataReader(connectionString, csvFileResourceProvider.OpenRead).FieldCount;
			}
			catch (Exception ex)
			{
				return (false, ex.Message);
			}
			return (true, null);
		}

		internal (bool, string) ValidateJsonConnectionString(ExpressionInfo connectionStringExpression)
		{
			// Unlike the CSV and XML checks, a string that cannot be parsed throws instead of
			// returning a failure tuple.
			JsonConnectionString jsonConnectionString = JsonConnectionString.FromString(connectionStringExpression);
			if (jsonConnectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}
			QueryParameters parameters = new QueryParameters(jsonConnectionString.Uri, jsonConnectionString.Method, jsonConnectionString.Headers, jsonConnectionString.Body, jsonConnectionString.Data);
			// isValid stays false unless the success callback runs; errorMessage keeps whatever
			// the error callback reported.
			bool isValid = false;
			string errorMessage = null;
			JsonValidator.ValidateQuery(parameters, delegate(string message)
			{
				errorMessage = message;
			}, delegate
			{
				isValid = true;
			}, _resourceLocator, deferred: false);
			return (isValid, errorMessage);
		}

		/// <summary>
		/// Converts any exception from the XML checks into (false, message).
		/// </summary>
		internal (bool, string) ValidateXmlConnectionString(ExpressionInfo connectionStringExpression)
		{
			try
			{
				ValidateXmlConnectionString(XmlConnectionString.FromString(connectionStringExpression));
			}
			catch (Exception ex)
			{
				return (false, ex.Message);
			}
			return (true, null);
		}

		/// <summary>
		/// Builds one field per reader column, recursing into nested readers. The reader advances
		/// at most once, and only when a nested-reader column appears. Example: Id:int,
		/// Orders:IDataReader gives ColumnInfo for Id and NestedColumnInfo for Orders, whose child
		/// fields come from the first row.
		/// </summary>
		private static SchemaField[] GetColumnsFromSingleResultReader(IDataReader reader)
		{
			bool needsRead = true;
			bool hasRow = false;
			SchemaField[] fields = new SchemaField[reader.FieldCount];
			for (int i = 0; i < reader.FieldCount; i++)
			{
				Type fieldType = reader.GetFieldType(i);
				string name = reader.GetName(i);
				if (fieldType == typeof(IDataReader))
				{
					if (needsRead)
					{
						hasRow = reader.Read();
						needsRead = false;
					}
					// Nested readers are walked recursively, so the schema keeps the full depth of
					// hierarchical results; an empty result has no row to read a nested reader from.
					fields[i] = new NestedColumnInfo(name, fieldType, hasRow ? GetColumnsFromSingleResultReader(reader.GetData(i)) : new SchemaField[0]);
				}
				else
				{
					fields[i] = new ColumnInfo(name, fieldType);
				}
			}
			return fields;
		}

		/// <summary>
		/// A null value becomes DBNull. An expression with an evaluator becomes its result, or
		/// DBNull when that is null. Any other value is passed as its text.
		/// </summary>
		private static object EvaluateQueryParamerterValue(ExpressionInfo value, IExpressionEvaluatorService evaluatorService)
		{
			if (value == null)
			{
				return DBNull.Value;
			}
			if (value.IsExpression && evaluatorService != null)
			{
				return EvaluateExpressionAsObject(value, evaluatorService) ?? DBNull.Value;
			}
			return value.ToString();
		}

		public static void SetCommandParameters(IDbCommandParametersAdapter adapter, PageReportModel.QueryParameterCollection parameters, DbCommand command, IExpressionEvaluatorService evaluatorService)
		{
			if (adapter != null)
			{
				List<CommandParameter> list = new List<CommandParameter>();
				using (System.Collections.Generic.IEnumerator<PageReportModel.QueryParameter> enumerator = parameters.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PageReportModel.QueryParameter queryParameter = enumerator.Current;
						if (!list.Any((CommandParameter existing) => existing.Name == queryParameter.Name) && queryParameter != null)
						{
							object value = EvaluateQueryParamerterValue(queryParameter.Value, evaluatorService) ?? DBNull.Value;
							list.Add(new CommandParameter(queryParameter.Name, value));
						}
					}
				}
				adapter.SetParameters(command, list);
			}
			else
			{
				// Without an adapter the command's existing parameters are replaced, and every
				// value, literal or not, goes through the evaluator; without one it is passed as
				// its text.
				command.Parameters.Clear();
				foreach (PageReportModel.QueryParameter queryParameter2 in parameters)
				{
					DbParameter dbParameter = command.CreateParameter();
					dbParameter.ParameterName = queryParameter2.Name;
					dbParameter.Value = (evaluatorService != null ? EvaluateExpressionAsObject(queryParameter2.Value, evaluatorService) : EvaluateQueryParamerterValue(queryParameter2.Value, evaluatorService)) ?? DBNull.Value;
					command.Parameters.Add(dbParameter);
				}
			}
		}

		/// <summary>
		/// Lazy sequence, evaluated when AddRange enumerates it. Every value, literal or not, goes
		/// through Evaluate and is stored as text; a null result stays null.
		/// </summary>
		private IEnumerable<PageReportModel.QueryParameter> EvaluateQueryParameters(PageReportModel.QueryParameterCollection sourceParameters)
		{
			foreach (PageReportModel.QueryParameter parameter in sourceParameters)
			{
				object value = EvaluateExpressionAsObject(parameter.Value, _evaluatorService);
				if (value != null)
				{
					yield return new PageReportModel.QueryParameter
					{
						Name = parameter.Name,
						Value = value.ToString()
					};
				}
				else
				{
					yield return new PageReportModel.QueryParameter
					{
						Name = parameter.Name,
						Value = null
					};
				}
			}
		}

		internal static object EvaluateExpressionAsObject(ExpressionInfo expression, IExpressionEvaluatorService evaluatorService)
		{
			// A missing evaluator yields an empty string rather than null, so callers' DBNull
			// fallback does not apply.
			if (evaluatorService == null)
			{
				return "";
			}
			return evaluatorService.Evaluate(expression);
		}

		/// <summary>
		/// Returns the invariant name of the first available provider. It returns an empty string
		/// when the service provider, the schema provider or the provider list is missing or empty.
		/// </summary>
		public static string GetDefaultDataProvider(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				return string.Empty;
			}
			SchemaProvider schemaProvider = serviceProvider.FindService<SchemaProvider>();
			if (schemaProvider == null)
			{
				return string.Empty;
			}
			if (!schemaProvider.AvailableDataProviders.Any())
			{
				return string.Empty;
			}
			return schemaProvider.AvailableDataProviders[0].InvariantName;
		}
	}
}

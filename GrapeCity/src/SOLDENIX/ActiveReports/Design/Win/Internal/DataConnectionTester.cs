/*
 * Tests data connections and validates queries for the report designer's data source dialogs. CSV,
 * JSON and XML are checked through file and schema helpers; SQLite, SQL Server, MySQL and
 * PostgreSQL are checked by opening a real ADO.NET connection from the provider factory. Query
 * validation first runs a schema-level check, then executes the query for a single row to catch
 * runtime errors and duplicate column names. Public methods turn failures into an OperationResult
 * error that carries the exception message. The provider factory built in the constructor resolves
 * named connection strings through GetConnectionString, which reads PackageService at call time.
 */
using System;
using System.Data;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.BI.Data;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataConnectionTester : ProviderFactoryHost
	{
		public DataConnectionTester(IServiceProvider serviceProvider, DataProviderInfoCollection customProviders)
		{
			_resourceLocator = serviceProvider.FindService<ResourceLocator>();
			PackageService = serviceProvider?.GetService(typeof(IPackageService)) as IPackageService;
			SchemaProvider = new DataSourceService2(serviceProvider);
			ServiceProvider = serviceProvider;
			// The factory gets GetConnectionString as a callback, not a fixed value. A
			// PackageService assigned after construction still affects how named connection
			// strings are resolved.
			_providersFactory = new CustomDataProvidersFactory(customProviders, GetConnectionString);
		}

		/// <summary>
		/// Any exception from the factory lookup goes to the caller; TestDatabaseConnection and
		/// ValidateAsync wrap calls in try/catch for this reason.
		/// </summary>
		public DbProviderFactory GetFactory(string providerName)
		{
			return _providersFactory.GetFactory(providerName);
		}

		/// <summary>
		/// Test connection by provider
		/// </summary>
		/// <param name="providerName"> Provider invariant name </param>
		/// <param name="connectionString"> Connection string </param>
		/// <returns> Test result</returns>
		public async Task<OperationResult> TestConnectionAsync(string providerName, string connectionString, ParentViewModel parameters = null)
		{
			// Each case uses a guard rather than a constant label because the provider names are
			// properties. A provider matching no case is reported as a success without any check.
			switch (providerName)
			{
				case var n when n == DataSourceProvider.CSV.Provider:
					return await TestCsvConnectionAsync(connectionString);

				case var n when n == DataSourceProvider.Json.Provider:
					return await TestJsonConnectionAsync(connectionString);

				case var n when n == DataSourceProvider.XML.Provider:
					return await TestXmlConnectionAsync(connectionString);

				case var n when n == DataSourceProvider.SQLite.Provider
							 || n == DataSourceProvider.MSSQLServer.Provider
							 || n == DataSourceProvider.MySQL.Provider
							 || n == DataSourceProvider.PostgreSQL.Provider:
					return await TestDatabaseConnection(providerName, connectionString);

				default:
					return OperationResult.Success();
			}
		}

		/// <summary>
		/// Failure to find a factory is caught here. It is returned as an error result, so
		/// TestConnectionAsync never throws for the database providers.
		/// </summary>
		private async Task<OperationResult> TestDatabaseConnection(string providerName, string connectionString)
		{
			try
			{
				var factory = GetFactory(providerName);
				var result = await TestAdoConnectionAsync(factory, connectionString);
				return result;
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		public async Task<OperationResult> ValidateAsync(DataSourceWizard.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool isIntegratedSecurity)
		{
			try
			{
				// JSON and XML sources have no ADO.NET factory, so only the schema provider
				// validates them. Every other provider name goes down the ADO path.
				if (queryValidationSettings.DataProvider == DataSourceProvider.Json.Provider
				 || queryValidationSettings.DataProvider == DataSourceProvider.XML.Provider)
				{
					var test = await ValidationJsonXmlAsync(queryValidationSettings.Query, queryValidationSettings.ConnectionString, queryValidationSettings.DataProvider);
					return test;
				}
				else
				{
					var factory = GetFactory(queryValidationSettings.DataProvider);
					return await ValidationAdoAsync(factory, queryValidationSettings, eval, isIntegratedSecurity);
				}
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		public IPackageService PackageService { get; set; }

		public SchemaProvider SchemaProvider { get; }

		public IServiceProvider ServiceProvider { get; set; }

		public async Task<DataSchemaResult> GetSchemaAsync(
			DataSource dataSource,
			Query query,
			Credentials credentials)
		{
			// With no query there is nothing to describe, so callers get a null result rather than
			// an exception.
			if (query == null)
				return await Task.FromResult<DataSchemaResult>(null);

			var service = ServiceProvider.FindService<ResourceLocator>();
			var eval = (IExpressionEvaluatorService)ServiceProvider.GetService(typeof(IExpressionEvaluatorService));
			var dsh = new DataSourceService(_providersFactory, eval, service);
			var connectionProperties = dsh.EvaluateConnectionProperties(dataSource.ConnectionProperties);

			// Empty credentials are passed as null so that only the connection properties are
			// used. Otherwise the user name and password go as a pair.
			DataSchemaResult GetQuerySchema() => dsh.GetQuerySchema(
				connectionProperties,
				query,
				credentials.AreEmpty ? null : new Tuple<string, string>(credentials.UserName, credentials.Password));

			// Schema retrieval is synchronous and may reach a server, so it runs on the thread
			// pool to keep the designer responsive.
			var result = await Task.Run(GetQuerySchema);
			return result;
		}

		public Task<DataSchema> GetSchemaAsync(
			DataSource dataSource,
			Credentials credentials)
		{
			DataSchema GetSchema() => SchemaProvider.GetSchema(dataSource, credentials);
			return Task.Run(GetSchema);
		}

		public async Task<OperationResult> TestAdoConnectionAsync(DbProviderFactory dbFactory, string connectionString)
		{
			try
			{
				// Success means only that the connection opened. The using block closes it right
				// away and no command is run.
				using (var cn = dbFactory.CreateConnection())
				{
					if (cn == null)
						throw new Exception("Connection was not created");
					cn.ConnectionString = connectionString;
					await cn.OpenAsync();
				}
				return OperationResult.Success();
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		/// <summary>
		/// An expression that evaluates to null becomes an empty string so it can be assigned to
		/// DbConnection.ConnectionString.
		/// </summary>
		private string EvaluateConnectionString(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
		{
			var evaluatedString = DataSourceService.EvaluateExpressionAsObject(connectionString, eval);
			if (evaluatedString == null)
			{
				return string.Empty;
			}
			return evaluatedString.ToString();
		}

		/// <summary>
		/// The steps run cheapest first: text checks, then schema validation, then a real query
		/// run. The first failure is thrown and becomes the error message through the catch at the
		/// end.
		/// </summary>
		private async Task<OperationResult> ValidationAdoAsync(DbProviderFactory dbFactory, DataSourceWizard.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool integratedSecurity )
		{
			try
			{
				if (queryValidationSettings.Query == null || queryValidationSettings.Query.CommandText.IsEmptyString)
				{
					throw new Exception(DataBindingWizardResources.SQLCommandQueryIsEmpty);
				}

				if (!queryValidationSettings.Query.CommandText.IsValid())
				{
					throw new Exception(DataBindingWizardResources.SQLQueryCommandIsInvalid);
				}

				var dataSourceHelper = new DataSourceService(eval);
				var query = dataSourceHelper.EvaluateQuery(queryValidationSettings.Query);
				var evaluatedConnectionString = EvaluateConnectionString(queryValidationSettings.ConnectionString, eval);

				var dataSource = CreateTestDataSource(queryValidationSettings, integratedSecurity, evaluatedConnectionString);

				// Only Invalid and NoDataSourceConnection stop here. Any other outcome continues
				// to the live run against the database.
				var validationResult = SchemaProvider.ValidateQuery(dataSource, query, default(Credentials));
				if (validationResult.Result == QueryValidationResult.Invalid || validationResult.Result == QueryValidationResult.NoDataSourceConnection)
				{
					throw new Exception(validationResult.Message);
				}

				using (var cn = dbFactory.CreateConnection())
				{
					if (cn == null)
					{
						throw new Exception("Connection was not created");
					}
					cn.ConnectionString = evaluatedConnectionString;
					await cn.OpenAsync();
					using (var cmd = CreateCommand(cn, query, eval))
					{
						if (cmd == null)
						{
							throw new Exception(DataBindingWizardResources.CreateCommandError);
						}
						// SingleRow limits the work to one row. That is enough to expose the
						// column list and runtime errors without fetching the full result.
						using (DbDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleRow))
						{
							// ToArray forces the lazy duplicate check while the reader is still
							// open. Running it after disposal would fail.
							var dupFieldNames = GetDuplicateFieldNames(rdr).ToArray();
							if (dupFieldNames.Length > 0)
							{
								throw new Exception(string.Format(CommonResources.QueryHasDuplicateFields, string.Join(", ", dupFieldNames)));
							}
							// Reading one row makes the provider surface errors that only appear
							// when rows are fetched.
							rdr.Read();
						}
					}
				}
				return OperationResult.Success();
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		/// <summary>
		/// Builds a throwaway unnamed data source that embeds the already evaluated connection
		/// string. This lets the schema provider validate the query without a shared data source.
		/// </summary>
		private static DataSource CreateTestDataSource(DataSourceWizard.QueryValidationSettings queryValidationSettings,
			bool integratedSecurity, string connectionString)
		{
			var dataSource = new DataSource
			{
				Name = string.Empty,
				ConnectionProperties =
				{
					ConnectString = connectionString,
					ConnectStringType = ConnectStringType.Embedded,
					DataProvider = queryValidationSettings.DataProvider,
					IntegratedSecurity = integratedSecurity
				}
			};
			return dataSource;
		}

		public async Task<OperationResult> ValidationJsonXmlAsync(Query query, string connectionString,
			string provider)
		{
			try
			{
				var dataSource = new DataSource
				{
					ConnectionProperties = new ConnectionProperties()
					{
						ConnectString = connectionString,
						ConnectStringType = ConnectStringType.Embedded,
						DataProvider = provider,
						IntegratedSecurity = false,
						Prompt = string.Empty
					},
				};

				// The method has no real asynchronous work; validation below runs synchronously on
				// the caller's thread.
				await Task.CompletedTask;
				var result = SchemaProvider.ValidateQuery(dataSource, query, default(Credentials));
				// ValidWithoutFields also counts as success, so a query that returns no fields
				// passes for JSON and XML.
				return result.Result == QueryValidationResult.Valid ||
					   result.Result == QueryValidationResult.ValidWithoutFields
					? OperationResult.Success()
					: OperationResult.Error(result.Message);
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		/// <summary>
		/// Returns null when there is no connection, when the provider gives no command, or when
		/// setup throws. ValidationAdoAsync turns that null into CreateCommandError.
		/// </summary>
		private static DbCommand CreateCommand(DbConnection conn, Query query, IExpressionEvaluatorService eval)
		{
			if (conn == null)
			{
				return null;
			}

			var cmd = conn.CreateCommand();
			if (cmd == null)
			{
				string.Format("Provider '{0}' could not create command for Query.", conn.GetType().FullName);
				return null;
			}

			try
			{
				cmd.CommandText = query.CommandText;
				// A timeout of zero means ADO.NET waits without limit, so a slow query cannot fail
				// validation on time alone.
				cmd.CommandTimeout = 0;
				// Only Text maps to CommandType.Text; every other command type is sent as a stored
				// procedure.
				cmd.CommandType = query.CommandType == GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text ? System.Data.CommandType.Text : System.Data.CommandType.StoredProcedure;
				DataSourceService.SetCommandParameters(null, query.QueryParameters, cmd, eval);
				return cmd;
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Column names are grouped case-insensitively by upper-casing them. For columns "Id", "ID"
		/// and "Name", the group "ID" has two members, so "ID" is yielded. The reported names are
		/// therefore upper-case.
		/// </summary>
		private static IEnumerable<string> GetDuplicateFieldNames(IDataReader rdr)
		{
			return Enumerable.Range(0, rdr.FieldCount)
				.Select(rdr.GetName)
				.GroupBy(x => x.ToUpper())
				.Where(cb => cb.Count() > 1)
				.Select(cc => cc.Key);
		}

		#region TestConnection

		#region Files
		private async Task<OperationResult> TestCsvConnectionAsync(string connectionString)
		{
			try
			{
				// Exceptions thrown inside the task come back through await and are caught below
				// as error results.
				var result = await Task.Run(() =>
				{
					var helper = new DataSourceService(_providersFactory, null, _resourceLocator);
					helper.ValidateCsvConnectionString(connectionString);
					return OperationResult.Success();
				});

				return result;
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		private async Task<OperationResult> TestJsonConnectionAsync(string connectionString)
		{
			try
			{
				// Set by whichever callback ValidateQueryAsync invokes. It becomes the result only
				// if the schema load below also succeeds.
				OperationResult testConnectionResult = null;
				var connectionStringParameters = JsonConnectionString.FromString(connectionString);

				await JsonValidator.ValidateQueryAsync(new QueryParameters(
					connectionStringParameters.Uri,
					connectionStringParameters.Method,
					connectionStringParameters.Headers,
					connectionStringParameters.Body,
					connectionStringParameters.Data),
					message => testConnectionResult = OperationResult.Error(message),
					() => testConnectionResult = OperationResult.Success(),
					resourceLocator: _resourceLocator);

				// After the request itself validates, the data must also yield a schema at the
				// root path. Otherwise the connection is reported as unusable.
				var result = await Task.Run(() => LoadJsonSchema(connectionString));

				return result ? testConnectionResult
					: OperationResult.Error(DataBindingWizardResources.Error_CantGetTheSchema);
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		private bool LoadJsonSchema(string connectionString)
		{
			var dataSource = new DataSource
			{
				ConnectionProperties = new ConnectionProperties
				{
					DataProvider = "JSON",
					ConnectString = connectionString
				}
			};

			// "$" selects the JSON root, so any document that parses to a schema makes this return
			// true.
			return SchemaProvider.GetSchema(dataSource, new Query { CommandText = "$" }, default(Credentials)) != null;
		}

		private async Task<OperationResult> TestXmlConnectionAsync(string connectionString)
		{
			try
			{
				var result = await Task.Run(() =>
				{
					var helper = new DataSourceService(_providersFactory, null, _resourceLocator);
					// Parsing the connection string happens inside the task, so a malformed string
					// is also reported as an error result.
					var xmlParameters = XmlConnectionString.FromString(connectionString);
					helper.ValidateXmlConnectionString(xmlParameters);
					return OperationResult.Success();
				});

				return result;
			}
			catch (Exception ex)
			{
				return OperationResult.Error(ex.Message);
			}
		}

		#endregion

		#endregion

		#region private members

		/// <summary>
		/// Without a package service, the name is resolved through ConnectionStringNames. With one,
		/// the name must exactly match a package setting, and an unknown name gives null.
		/// </summary>
		private string GetConnectionString(string connection)
		{
			var connectionString = connection;
			if (PackageService == null)
				return ConnectionStringNames.GetConnectionString(connectionString);

			var settings = PackageService.GetConnectionStringSettings();
			var result = settings.FirstOrDefault(by => by.Name == connectionString);
			return result?.ConnectionString;
		}

		#endregion

		private readonly ResourceLocator _resourceLocator;
		/// <summary>
		/// Shared by GetFactory, GetSchemaAsync and the CSV and XML tests, so every path resolves
		/// providers and named connection strings the same way.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory _providersFactory;
	}
}

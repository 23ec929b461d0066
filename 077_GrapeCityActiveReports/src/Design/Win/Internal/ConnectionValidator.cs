/*
 * Tests data source connections and validates queries for the data binding wizard, and also serves
 * as the wizard's data service and context. TestConnectionAsync picks a check by provider name.
 * CSV and XML connection strings go to DataSourceManager validators. JSON goes to JsonValidator
 * plus a root schema load. SQLite, SQL Server, MySQL and PostgreSQL open a real ADO connection.
 * Any other provider reports success untested. ValidateAsync sends JSON and XML queries to the
 * schema provider's ValidateQuery, and every other provider through expression evaluation,
 * ValidateQuery and a live single-row execution. Failures come back as ValidationResult.Error
 * carrying the exception message rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionValidator : IWizardDataService, IWizardContext
	{
		private readonly ResourceLocator _resourceLocator;
		/// <summary>
		/// Resolves a DbProviderFactory for a provider name. It is shared by GetFactory, both
		/// schema loads and the CSV and XML tests, and it resolves named connection strings through
		/// GetConnectionString.
		/// </summary>
		private readonly IDataProvidersFactory _providersFactory;

		public ConnectionValidator(IServiceProvider serviceProvider, IEnumerable<DataProviderInfo> dataProviders, bool wizardFlag = false)
		{
			_resourceLocator = serviceProvider.GetService<ResourceLocator>();
			PackageService = serviceProvider?.GetService(typeof(IPackageService)) as IPackageService;
			SchemaProvider = new ReportDataSourceService(serviceProvider);
			ServiceProvider = serviceProvider;
			// GetConnectionString reads PackageService on every call, so assigning PackageService
			// later through its setter changes how names resolve.
			_providersFactory = new CustomDataProvidersFactory(dataProviders, GetConnectionString);
			// WizardModel2 receives this instance as its context, and EvaluatorService,
			// SampleReportsProvider and ReportColorsProvider are still unset while its constructor
			// runs.
			WizardManager = new WizardModel2(this, wizardFlag);
			EvaluatorService = new ExpressionEvaluatorProvider();
			SampleReportsProvider = ServiceProvider.GetService(typeof(ISampleReportsProvider)) as ISampleReportsProvider;
			ReportColorsProvider = ServiceProvider.GetService(typeof(IReportColorsProvider)) as IReportColorsProvider;
		}

		public DbProviderFactory GetFactory(string providerName)
		{
			return _providersFactory.GetFactory(providerName);
		}

		/// <summary>
		/// Provider names are compared with exact, case-sensitive string equality, so a differently
		/// cased name falls through to the untested success at the end.
		/// </summary>
		public async Task<ValidationResult> TestConnectionAsync(string providerName, string connectionString, IDataSetValidator dataSetValidator = null)
		{
			if (providerName == DataSourceDescriptor.CSV.Provider)
			{
				return await TestCsvConnectionAsync(connectionString);
			}
			if (providerName == DataSourceDescriptor.Json.Provider)
			{
				return await TestJsonConnectionAsync(connectionString);
			}
			if (providerName == DataSourceDescriptor.XML.Provider)
			{
				return await TestXmlConnectionAsync(connectionString);
			}
			if (providerName == DataSourceDescriptor.SQLite.Provider ||
				providerName == DataSourceDescriptor.MSSQLServer.Provider ||
				providerName == DataSourceDescriptor.MySQL.Provider ||
				providerName == DataSourceDescriptor.PostgreSQL.Provider)
			{
				return await TestDatabaseConnection(providerName, connectionString);
			}
			return ValidationResult.Success();
		}

		/// <summary>
		/// Any exception, including one from GetFactory for an unknown provider, is turned into an
		/// Error result here.
		/// </summary>
		public async Task<ValidationResult> ValidateAsync(WizardModel2.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval, bool isIntegratedSecurity)
		{
			try
			{
				if (queryValidationSettings.DataProvider == DataSourceDescriptor.Json.Provider)
				{
					return await ValidationJsonAsync(queryValidationSettings.Query, queryValidationSettings.ConnectionString, queryValidationSettings.DataProvider);
				}
				if (queryValidationSettings.DataProvider == DataSourceDescriptor.XML.Provider)
				{
					return await ValidationXmlAsync(queryValidationSettings, eval);
				}
				// Every provider other than JSON and XML takes the ADO path, CSV included.
				var dbFactory = GetFactory(queryValidationSettings.DataProvider);
				return await ValidationAdoAsync(dbFactory, queryValidationSettings, eval, isIntegratedSecurity);
			}
			catch(Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		public WizardManager WizardManager
		{
			get;
		}

		public IPackageService PackageService
		{
			get;
			set;
		}
		public IDataSourceService SchemaProvider
		{
			get;
		}

		public IServiceProvider ServiceProvider
		{
			get;
			set;
		}
		public ISampleReportsProvider SampleReportsProvider
		{
			get;
		}

		public IReportColorsProvider ReportColorsProvider
		{
			get;
		}
		public IExpressionEvaluatorProvider EvaluatorService
		{
			get;
		}

		/// <summary>
		/// Returns null for a null query. Otherwise it evaluates connection properties and query
		/// expressions with an evaluator built from the parameters, then loads the schema on the
		/// thread pool. Empty credentials are passed as null rather than as a tuple of blank
		/// strings.
		/// </summary>
		public async Task<ISchemaModel> GetSchemaAsync(DataSource dataSource, Query query, Credentials2 credentials, IEnumerable<ParameterViewModel2> parameters)
		{
			if (query == null)
				return null;
			var resourceLocator = ServiceProvider.GetService<ResourceLocator>();
			var eval = EvaluatorService.GetExpressionEvaluatorService(parameters);
			var dsh = new DataSourceManager(_providersFactory, eval, resourceLocator);
			var connectionProperties = dsh.EvaluateConnectionProperties(dataSource.ConnectionProperties);
			var queryProperties = dsh.EvaluateQuery(query);
			return await Task.Run(() => dsh.GetQuerySchema(connectionProperties, queryProperties,
				credentials.AreEmpty ? null : new Tuple<string, string>(credentials.UserName, credentials.Password)));
		}

		/// <summary>
		/// The caller's ConnectionProperties are swapped for evaluated ones while the schema load
		/// runs, then put back when it finishes. The restore keeps the caller's expressions from
		/// being overwritten permanently.
		/// </summary>
		public Task<DataSchema> GetSchemaAsync(DataSource dataSource, Credentials2 credentials, IEnumerable<ParameterViewModel2> parameters)
		{
			var resourceLocator = ServiceProvider.GetService<ResourceLocator>();
			var eval = EvaluatorService.GetExpressionEvaluatorService(parameters);
			// Holds the caller's unevaluated properties so the finally block inside the task can
			// put them back.
			var connectionPropertiesOriginal = dataSource.ConnectionProperties;
			var dsh = new DataSourceManager(_providersFactory, eval, resourceLocator);
			// From here until the task finishes, the caller's DataSource object exposes the
			// evaluated properties to anything else holding it.
			dataSource.ConnectionProperties = dsh.EvaluateConnectionProperties(dataSource.ConnectionProperties);
			var task = Task.Run(() =>
			{
				try
				{
					return SchemaProvider.GetSchema(dataSource, credentials);
				}
				finally
				{
					// The original properties are put back once the schema load has finished.
					dataSource.ConnectionProperties = connectionPropertiesOriginal;
				}
			});
			// The task is returned without awaiting, so the restore happens on the pool thread
			// when GetSchema returns or throws.
			return task;
		}

		/// <summary>
		/// Success means only that OpenAsync completed. The connection is disposed on leaving the
		/// using block, and a null connection from the factory becomes an Error result.
		/// </summary>
		public async Task<ValidationResult> TestAdoConnectionAsync(DbProviderFactory dbFactory, string connectionString)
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
					return ValidationResult.Success();
				}
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		private string EvaluateConnectionString(ExpressionInfo connectionString, IExpressionEvaluatorService eval)
		{
			// A null result yields an empty string, and any other object is converted with
			// ToString; for example, an expression giving the integer 5 yields "5".
			var connectionStringObj = DataSourceManager.EvaluateExpressionAsObject(connectionString, eval);
			return connectionStringObj == null ? string.Empty : connectionStringObj.ToString();
		}

		/// <summary>
		/// Checks run in order: empty command text, IsValid, expression evaluation, schema-provider
		/// validation, then opening a connection and executing the command. The first failure stops
		/// the sequence and becomes the Error message.
		/// </summary>
		private async Task<ValidationResult> ValidationAdoAsync(DbProviderFactory dbFactory, WizardModel2.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval,
			bool integratedSecurity)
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

				var dsh = new DataSourceManager(eval);
				var query = dsh.EvaluateQuery(queryValidationSettings.Query);

				var connectionString = EvaluateConnectionString(queryValidationSettings.ConnectionString, eval);
				var dataSource = CreateTestDataSource(queryValidationSettings, integratedSecurity, connectionString);

				// Only Invalid and NoDataSourceConnection stop here, so every other outcome goes
				// on to live execution. No credentials are passed; the integrated-security flag
				// travels in the data source instead.
				var res = SchemaProvider.ValidateQuery(dataSource, query, default(Credentials2));
				if (res.Result == QueryValidationResult.Invalid || res.Result == QueryValidationResult.NoDataSourceConnection)
				{
					throw new Exception(res.Message);
				}

				using (var connection = dbFactory.CreateConnection())
				{
					if (connection == null)
					{
						throw new Exception("Connection was not created");
					}
					connection.ConnectionString = connectionString;
					await connection.OpenAsync();

					// CreateCommand returns null on any failure, so the original exception detail
					// is replaced by the generic CreateCommandError message.
					var cmd = CreateCommand(connection, query, eval);
					if (cmd == null)
					{
						throw new Exception(DataBindingWizardResources.CreateCommandError);
					}

					using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
					{
						// ToArray forces the lazy query while the reader is still open.
						var duplicateFieldNames = GetDuplicateFieldNames(reader).ToArray();
						if (duplicateFieldNames.Length != 0)
						{
							throw new Exception(string.Format(CommonResources.QueryHasDuplicateFields, string.Join(", ", duplicateFieldNames)));
						}

						// The return value of Read is ignored, so a query that returns no rows
						// still validates.
						reader.Read();
					}
					return ValidationResult.Success();
				}
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		/// <summary>
		/// The nested initializer without new sets properties on the ConnectionProperties instance
		/// that DataSource already holds, rather than replacing it.
		/// </summary>
		private static DataSource CreateTestDataSource(WizardModel2.QueryValidationSettings settings, bool integratedSecurity, string connectionString)
		{
			return new DataSource
			{
				Name = string.Empty,
				ConnectionProperties =
				{
					ConnectString = connectionString,
					ConnectStringType = ConnectStringType.Embedded,
					DataProvider = settings.DataProvider,
					IntegratedSecurity = integratedSecurity
				}
			};
		}

		/// <summary>
		/// The query and connection string are used as given, without expression evaluation.
		/// Awaiting Task.CompletedTask lets the method compile as async, but the work runs
		/// synchronously on the caller's thread. Valid and ValidWithoutFields both count as
		/// success.
		/// </summary>
		public async Task<ValidationResult> ValidationJsonAsync(Query query, string connectionString, string provider)
		{
			try
			{
				var dataSource = new DataSource
				{
					ConnectionProperties = new ConnectionProperties
					{
						ConnectString = connectionString,
						ConnectStringType = ConnectStringType.Embedded,
						DataProvider = provider,
						IntegratedSecurity = false,
						Prompt = string.Empty,
					}
				};
				await Task.CompletedTask;
				var res = SchemaProvider.ValidateQuery(dataSource, query, default(Credentials2));
				switch (res.Result)
				{
					case QueryValidationResult.Valid:
					case QueryValidationResult.ValidWithoutFields:
						return ValidationResult.Success();
					default:
						return ValidationResult.Error(res.Message);
				}
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		public async Task<ValidationResult> ValidationXmlAsync(WizardModel2.QueryValidationSettings queryValidationSettings, IExpressionEvaluatorService eval)
		{
			try
			{
				var dsh = new DataSourceManager(eval);
				var query = dsh.EvaluateQuery(queryValidationSettings.Query);
				// Unlike the ADO path, the connection string is passed without
				// EvaluateConnectionString.
				var dataSource = CreateTestDataSource(queryValidationSettings, false, queryValidationSettings.ConnectionString);

				await Task.CompletedTask;
				var res = SchemaProvider.ValidateQuery(dataSource, query, default(Credentials2));
				switch (res.Result)
				{
					case QueryValidationResult.Valid:
					case QueryValidationResult.ValidWithoutFields:
						return ValidationResult.Success();
					default:
						return ValidationResult.Error(res.Message);
				}
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		private static DbCommand CreateCommand(DbConnection connection, Query query, IExpressionEvaluatorService eval)
		{
			if (connection == null)
			{
				return null;
			}

			var command = connection.CreateCommand();
			if (command == null)
			{
				return null;
			}

			try
			{
				command.CommandText = query.CommandText;
				// A timeout of 0 means ADO.NET waits without limit.
				command.CommandTimeout = 0;
				// Every command type other than Text maps to StoredProcedure.
				command.CommandType = query.CommandType == ePbiCommandType.Text ? CommandType.Text : CommandType.StoredProcedure;
				DataSourceManager.SetCommandParameters(null, query.QueryParameters, command, eval);
				return command;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Groups column names case-insensitively and yields each duplicated group's uppercased
		/// key. For example, columns Id, Name and ID yield the single name ID. The sequence is lazy
		/// and reads the reader's schema only when enumerated.
		/// </summary>
		private static IEnumerable<string> GetDuplicateFieldNames(IDataReader reader)
		{
			return Enumerable.Range(0, reader.FieldCount)
				.Select(reader.GetName)
				.GroupBy(s => s.ToUpper())
				.Where(f => f.Count() > 1)
				.Select(f => f.Key);
		}

		private async Task<ValidationResult> TestCsvConnectionAsync(string connectionString)
		{
			try
			{
				// An exception from ValidateCsvConnectionString propagates through the await into
				// the catch. The inner Success is discarded in favour of the one returned below.
				await Task.Run(() =>
				{
					var dsh = new DataSourceManager(_providersFactory, null, _resourceLocator);
					dsh.ValidateCsvConnectionString(connectionString);
					return ValidationResult.Success();
				});
				return ValidationResult.Success();
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		private async Task<ValidationResult> TestJsonConnectionAsync(string connectionString)
		{
			try
			{
				// Set by whichever JsonValidator callback fires. If neither fires and the schema
				// loads, null is returned.
				var testConnectionResult = (ValidationResult)null;

				var jcs = JsonConnectionString.FromString(connectionString);
				await JsonValidator.ValidateQueryAsync(new QueryParameters(jcs.Uri, jcs.Method, jcs.Headers, jcs.Body, jcs.Data),
					s => { testConnectionResult = ValidationResult.Error(s); },
					() => { testConnectionResult = ValidationResult.Success(); }, _resourceLocator);

				// The schema check runs after JsonValidator and overrides its outcome whenever no
				// schema is returned, whether that outcome was a success or an error.
				var hasSchema = await Task.Run(() => LoadJsonSchema(connectionString));
				if (!hasSchema)
				{
					testConnectionResult = ValidationResult.Error(DataBindingWizardResources.Error_CantGetTheSchema);
				}
				return testConnectionResult;
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		/// <summary>
		/// Loads the schema at the JSONPath root "$" and reports true whenever GetSchema returns
		/// any non-null schema.
		/// </summary>
		private bool LoadJsonSchema(string connectionString)
		{
			var testDataSource = new DataSource
			{
				ConnectionProperties = new ConnectionProperties { DataProvider = "JSON", ConnectString = connectionString }
			};
			var schema = SchemaProvider.GetSchema(testDataSource, new Query { CommandText = "$" }, default(Credentials2));
			return schema != null;
		}

		private async Task<ValidationResult> TestXmlConnectionAsync(string connectionString)
		{
			try
			{
				// Follows the same pattern as the CSV test: a parse or validation exception
				// reaches the catch, and the inner result is discarded.
				await Task.Run(() =>
				{
					var dsh = new DataSourceManager(_providersFactory, null, _resourceLocator);
					var xmlConnectionString = XmlConnectionString.FromString(connectionString);
					dsh.ValidateXmlConnectionString(xmlConnectionString);
					return ValidationResult.Success();
				});

				return ValidationResult.Success();
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		private async Task<ValidationResult> TestDatabaseConnection(string providerName, string connectionString)
		{
			try
			{
				// The catch also covers GetFactory throwing for a provider the factory cannot
				// resolve.
				var factory = GetFactory(providerName);
				return await TestAdoConnectionAsync(factory, connectionString);
			}
			catch (Exception ex)
			{
				return ValidationResult.Error(ex.Message);
			}
		}

		private string GetConnectionString(string name)
		{
			string connectionString = name;
			// With a package service, returns the first setting whose name matches exactly, or
			// null when none does. Without one, it falls back to ConnectionStringNames.
			return PackageService != null ? PackageService.GetConnectionStringSettings().FirstOrDefault((ConnectionStringSettings b) => b.Name == connectionString)?.ConnectionString : ConnectionStringNames.GetConnectionString(connectionString);
		}
	}
}

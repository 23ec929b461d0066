/*
 * Extension methods that answer designer questions about a report data source: which credentials
 * to use, whether its provider is installed, and whether the visual query designer can work with
 * it. Shared data source references are followed so each check sees the effective connection
 * properties. Credential lookups are run through a UI thread invoker created for the owner
 * control, using a DI container taken from the service provider or created and registered with the
 * designer host. For SQL connections the query designer check opens a real connection and requires
 * a server major version of at least 9.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Container;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
	internal static class DataSourceExtensions
	{
		/// <summary>
		/// Returns empty credentials for JSON, XML and CSV providers and when no connection
		/// properties can be found; otherwise a copy of the data source carrying only its name and
		/// connection settings is passed to CredentialsService. If no resolver is available the
		/// default Credentials2 value is returned.
		/// </summary>
		internal static Credentials2 GetCredentials(this DataSource dataSource, IServiceProvider serviceProvider, Control owner)
		{
			Credentials2? credentials = null;
			var extDataSource = dataSource;
			var connection = extDataSource.ConnectionProperties;
			// A shared reference overrides the embedded connection properties; if the shared
			// source cannot be loaded, connection becomes null and empty credentials are returned.
			if (!string.IsNullOrEmpty(extDataSource.DataSourceReference))
			{
				var shared = DataSourceTools.LoadSharedDataSource(serviceProvider.GetService(typeof (ResourceLocator)) as ResourceLocator, extDataSource.DataSourceReference);
				connection = shared?.ConnectionProperties;
			}

			// Provider names are compared case-insensitively here, so "json" and "JSON" both skip
			// credential resolution.
			if (connection == null || connection.DataProvider.Equals("JSON", StringComparison.InvariantCultureIgnoreCase)
				|| connection.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase)
				|| connection.DataProvider.Equals("CSV", StringComparison.InvariantCultureIgnoreCase))
				return new Credentials2(string.Empty, string.Empty);
			extDataSource = new DataSource
			{
				Name = extDataSource.Name,
				ConnectionProperties = new ConnectionProperties
				{
					Prompt = connection.Prompt,
					ConnectString = connection.ConnectString,
					DataProvider = connection.DataProvider,
					IntegratedSecurity = connection.IntegratedSecurity
				}
			};
			var schemaProvider = serviceProvider.GetService(typeof (IDataSourceService)) as IDataSourceService;
			// This container only supplies the UI thread invoker factory; the credentials service
			// comes from the container returned by GetDiContainer.
			var container = new DIContainer();
			var uiThreadInvoker = container.GetRequiredService<IUIThreadInvokerFactory>().Create(owner);
			uiThreadInvoker.Invoke(() =>
			{
				var credentialsResolver = (GetDiContainer(serviceProvider) as IDIContainer)?.GetRequiredService<CredentialsService>();
				if (credentialsResolver != null)
				{
					credentials = credentialsResolver.ResolveCredentials(extDataSource, owner, schemaProvider);
				}
			});
			return credentials.GetValueOrDefault();
		}

		/// <summary>
		/// Reuses the registered IDIContainer when it is a DIContainer; otherwise creates one and
		/// registers it with the designer host so later calls find the same container. Without a
		/// designer host the new container is returned but not stored.
		/// </summary>
		private static IDIContainer GetDiContainer(IServiceProvider serviceProvider)
		{
			var di = serviceProvider.GetService(typeof (IDIContainer)) as DIContainer;
			if (di == null)
			{
				di = new DIContainer();
				var designerHost = serviceProvider.GetService(typeof (System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
				designerHost?.AddService(typeof (IDIContainer), di);
			}
			return di;
		}

		/// <summary>
		/// True only when the data source service exists, connection properties resolve, and the
		/// provider's invariant name is among the available providers, compared case-insensitively.
		/// </summary>
		internal static bool IsSupportedDataProvider(this DataSource dataSource, IServiceProvider serviceProvider)
		{
			var schemaProvider = serviceProvider.GetService(typeof (IDataSourceService)) as IDataSourceService;
			if (schemaProvider == null)
				return false;
			var connection = dataSource.GetConnectionProperties(serviceProvider.GetService<ResourceLocator>());
			if (connection == null)
				return false;
			var myDataProvider = connection.DataProvider;
			return schemaProvider.AvailableDataProviders.Any(c => string.Equals(c.InvariantName, myDataProvider, StringComparison.InvariantCultureIgnoreCase));
		}

		#region VQD

		/// <summary>
		/// Only data sources whose embedded provider is exactly "JSON" are validated, by running
		/// ValidateDataSource with empty credentials on a worker task and blocking for its result;
		/// every other provider passes.
		/// </summary>
		private static bool IsValidDataSourceConfiguration(DataSource dataSource, IServiceProvider serviceProvider, bool checkRemoteData)
		{
			if (dataSource?.ConnectionProperties?.DataProvider == "JSON")
				return System.Threading.Tasks.Task.Run(() =>
				{
					var dataSchemaAdapter = serviceProvider.GetService(typeof (IDataSourceService)) as IDataSourceService;
					var validationResult = dataSchemaAdapter.ValidateDataSource(dataSource, new Credentials2(string.Empty, string.Empty), checkRemoteData);
					return validationResult.Result == DataSourceValidationResult.Valid;
				}).GetAwaiter().GetResult();
			return true;
		}

		/// <summary>
		/// Checks in order that connection properties resolve, that configuration marks the
		/// provider as supported by the query designer, and that the data source validates. Non-SQL
		/// providers succeed at that point; SQL ones must also open a connection with the evaluated
		/// connection string and report a major server version of at least 9. Any failure to open
		/// returns false, except type initialization and file load errors, which propagate.
		/// </summary>
		internal static bool IsVqdSupported(this DataSource dataSource, IServiceProvider serviceProvider, Control owner, ISchemaModel schemaAdapter = null)
		{
			if (dataSource == null)
				return false;

			var resourceLocator = serviceProvider.GetService<ResourceLocator>();
			var connection = dataSource.GetConnectionProperties(resourceLocator);
			if (connection == null)
				return false;
			if (!QueryDesignerSupportedDataProvider(connection.DataProvider))
				return false;
			if (!IsValidDataSourceConfiguration(dataSource, serviceProvider, false))
				return false;
			if (connection.DataProvider != "SQL")
				return true;

			var service = serviceProvider.GetService(typeof (IDataSourceService)) as IDataSourceService;
			if (service == null)
				return false;
			var dp = DataProviderFactories.GetFactory(connection.DataProvider, service.AvailableDataProviders, resourceLocator);
			using (var dbConnection = dp.CreateConnection())
			{
				if (dbConnection == null)
					return false;
				try
				{
					var expressionEvaluatorService = serviceProvider.GetService(typeof (IExpressionEvaluatorService)) as IExpressionEvaluatorService;
					ExpressionInfo resCS;
					if (connection.ConnectStringType == ConnectStringType.External)
					{
						// evaluate TVS then search for the resolved name and get the connectionString
						var externalConnectionStringName = expressionEvaluatorService != null ? expressionEvaluatorService.Evaluate(connection.ConnectString)?.ToString() : ( string ) connection.ConnectString;
						string respConnectionString;
						var packageService = serviceProvider.GetService<IPackageService>();
						// With a package service, the evaluated name is looked up in its
						// connection string settings and used as the connection string itself when
						// no setting matches; otherwise ConnectionStringNames resolves it.
						if (packageService != null)
						{
							var valueConnection = packageService.GetConnectionStringSettings().FirstOrDefault(m => m.Name.Equals(externalConnectionStringName));
							respConnectionString = valueConnection == null ? externalConnectionStringName : valueConnection.ConnectionString;
						}
						else
						{
							respConnectionString = ConnectionStringNames.GetConnectionString(externalConnectionStringName);
						}

						// The resolved text is parsed back into an expression so both branches go
						// through the same evaluation below.
						resCS = ExpressionInfo.Parse(respConnectionString);
					}
					else
					{
						resCS = connection.ConnectString;
					}

					// Without an evaluator the expression is cast straight to a string.
					var valueCS = expressionEvaluatorService != null ? expressionEvaluatorService.Evaluate(resCS)?.ToString() : ( string ) resCS;
					// Add UserId and Password from cache (we use them for driver only and do not save to the report)
					if (connection.DataProvider == "SQL")
						valueCS = AddCredentials(dataSource, serviceProvider, valueCS, owner);
					dbConnection.ConnectionString = valueCS ?? string.Empty;
					dbConnection.Open();
				}
				catch (TypeInitializationException)
				{
					throw;
				}
				catch (System.IO.FileLoadException)
				{
					throw;
				}
				catch (Exception)
				{
					return false; // Wrong connectionString
				}
				// For example a server version "10.50.1600" parses to 10 and passes, while
				// "8.00.2039" gives 8 and fails.
				return ParseMssqlServerVersionString((dbConnection as System.Data.SqlClient.SqlConnection).ServerVersion) >= 9; // 9 stands for SQLServer - 2005
			}
		}

		/// <summary>
		/// Fetches cached credentials for the data source on the UI thread and writes them into the
		/// connection string as User Id and Password; when none are cached or no container exists,
		/// the string is returned unchanged.
		/// </summary>
		private static string AddCredentials(DataSource dataSource, IServiceProvider serviceProvider, string connectionString, Control owner)
		{
			Credentials2? credentials = null;
			var diContainer = GetDiContainer(serviceProvider);

			if (diContainer == null)
				return connectionString;

			var uiThreadInvoker = diContainer.GetRequiredService<IUIThreadInvokerFactory>().Create(owner);
			uiThreadInvoker.Invoke(() =>
			{
				var credentialsResolver = diContainer.GetRequiredService<CredentialsCache2>();
				if (credentialsResolver != null)
				{
					credentials = credentialsResolver.GetCredentials(dataSource);
				}
			});

			if (!credentials.HasValue)
				return connectionString;

			var sb = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString)
			{
				["User Id"] = credentials.Value.UserName,
				["Password"] = credentials.Value.Password
			};
			return sb.ConnectionString;
		}

		/// <summary>
		/// Takes the text before the first dot as the major version, so "9.0.4035" gives 9; a
		/// non-numeric prefix gives -1, which fails the version check.
		/// </summary>
		private static int ParseMssqlServerVersionString(string serverVersion)
		{
			//Subject string must be in format like 9.0.4035,9.3, ...
			int intVersion;
			if (int.TryParse(serverVersion.Split('.')[0], out intVersion))
				return intVersion;
			return -1;
		}

		/// <summary>
		/// Reads the QueryDesignerSupported flag of the first configured provider whose invariant
		/// name matches case-insensitively; no configuration manager or no match yields false.
		/// </summary>
		private static bool QueryDesignerSupportedDataProvider(string dataProvider)
		{
			var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
			return configurationManager?.DataProviders.Cast<DataProviderInfo>().Where(c => string.Equals(c.InvariantName, dataProvider, StringComparison.InvariantCultureIgnoreCase)).Select(b => b.QueryDesignerSupported).FirstOrDefault() == true;
		}

		#endregion
	}
}

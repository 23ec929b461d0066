/*
 * Helper checks that the data-set smart panel runs against a report data source: it gets
 * credentials, finds out whether the provider is configured, and decides whether the visual query
 * designer can be offered. IsVqdSupported chains the others: a provider check, then either a
 * schema-provider validation for file-based sources or a real connection for database sources.
 * Credential lookups go through a dependency container that is cached on the designer host, and
 * they run on the owner control's UI thread. Expression-based connect strings are resolved to
 * literal ones before any connection is made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Designers.ReportDesigner;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Data;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;

internal static class DataSourceExtensions
{
		/// <summary>
		/// Returns empty credentials for file-based providers; otherwise asks the credentials
		/// service, which works on a detached copy of the data source carrying the resolved
		/// connection settings.
		/// </summary>
		internal static DataSourceCredentials GetCredentials(this DataSource dataSource, IServiceProvider serviceProvider, Control owner)
		{
			DataSourceCredentials? credentials = null;
			ConnectionProperties connectionProperties = DataSourceExtensions.PrepareConnectionProperties(serviceProvider, dataSource.ConnectionProperties);
			// A shared data-source reference replaces the prepared properties with the shared
			// source's own, as they were loaded; a missing shared source gives null and so empty
			// credentials.
			if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
			{
				DataSource dataSource2 = DataSourceTools.LoadSharedDataSource((ResourceLocator)serviceProvider.GetService(typeof(ResourceLocator)), dataSource.DataSourceReference);
				connectionProperties = dataSource2?.ConnectionProperties;
			}
			// Provider names are compared case-insensitively, so "json", "Xml" or "csv" also skip
			// credential resolution.
			if (connectionProperties == null || connectionProperties.DataProvider.Equals("JSON", StringComparison.InvariantCultureIgnoreCase) || connectionProperties.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase) || connectionProperties.DataProvider.Equals("CSV", StringComparison.InvariantCultureIgnoreCase))
			{
				return new DataSourceCredentials(string.Empty, string.Empty);
			}
			var dataSource3 = new DataSource
			{
				Name = dataSource.Name,
				ConnectionProperties = new ConnectionProperties
				{
					Prompt = connectionProperties.Prompt,
					ConnectString = connectionProperties.ConnectString,
					DataProvider = connectionProperties.DataProvider,
					IntegratedSecurity = connectionProperties.IntegratedSecurity
				}
			};
			var schemaProvider = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
			var diContainer = new DIContainer(null);
			IUIThreadInvoker uiThreadInvoker = diContainer.GetRequiredService<IUIThreadInvokerFactory>().Create(owner);
			// Resolution runs through the invoker for the owner control, so any prompt is shown on
			// that control's UI thread.
			uiThreadInvoker.Invoke(delegate
			{
				var dShowCredentialsRetriever = DataSourceExtensions.GetDiContainer(serviceProvider).GetRequiredService<CredentialsService>();
				if (dShowCredentialsRetriever != null)
				{
					credentials = dShowCredentialsRetriever.ResolveCredentials(dataSource3, owner, schemaProvider);
				}
			});
			// If nothing was resolved, the default credentials value is returned instead of null.
			return credentials.GetValueOrDefault();
		}

		/// <summary>
		/// The container is looked up as DIContainer; when none is found, a new one is registered
		/// on the designer host so that later calls reuse it. If the host is not an
		/// IServiceContainer, every call gets a fresh container.
		/// </summary>
		private static IDIContainer GetDiContainer(IServiceProvider serviceProvider)
		{
			IDIContainer diContainer = serviceProvider.GetService(typeof(IDIContainer)) as DIContainer;
			if (diContainer == null)
			{
				diContainer = new DIContainer(null);
				IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IDesignerHost)) as IServiceContainer;
				serviceContainer?.AddService(typeof(IDIContainer), diContainer);
			}
			return diContainer;
		}

		/// <summary>
		/// True only when the configuration manager lists a provider whose invariant name matches,
		/// ignoring case; if there is no configuration manager or no connection properties, the
		/// result is false.
		/// </summary>
		internal static bool IsSupportedDataProvider(this DataSource dataSource, IServiceProvider serviceProvider)
		{
			IConfigurationManager cfg = serviceProvider.FindService<IConfigurationManager>();
			if (cfg == null)
			{
				return false;
			}
			ConnectionProperties connectionProperties = dataSource.GetConnectionProperties(serviceProvider);
			if (connectionProperties == null)
			{
				return false;
			}
			string myDataProvider = connectionProperties.DataProvider;
			return cfg.DataProviders.Any((DataProviderInfo p) => string.Equals(p.InvariantName, myDataProvider, StringComparison.InvariantCultureIgnoreCase));
		}

		internal static bool IsVqdSupported(this DataSource dataSource, IServiceProvider serviceProvider, Control owner)
		{
			if (dataSource == null)
			{
				return false;
			}
			ConnectionProperties connectionProperties = dataSource.GetConnectionProperties(serviceProvider);
			if (connectionProperties == null)
			{
				return false;
			}
			if (!QueryDesignerSupportedDataProvider(connectionProperties.DataProvider))
			{
				return false;
			}
			// File-based sources have no database connection to probe, so the schema provider
			// validates them with empty credentials on a thread-pool task, and the call blocks
			// until it has the outcome.
			if (connectionProperties.DataProvider == "JSON" || connectionProperties.DataProvider == "XML")
			{
				Task<bool> task = Task.Run(() => serviceProvider.GetService<SchemaProvider>().ValidateDataSource(dataSource, new DataSourceCredentials(string.Empty, string.Empty), false).Result == DataSourceValidationResult.Valid);
				return task.GetAwaiter().GetResult();
			}
			var connectionProvider = serviceProvider.GetService<ConnectionFactory>();
			// Only cached credentials are used here; this path never asks for new ones.
			DataSourceCredentials? credentials = GetCredentials(serviceProvider, dataSource, owner);
			connectionProperties = PrepareConnectionProperties(serviceProvider, connectionProperties);
			using DbConnection dbConnection = Connect(connectionProvider, connectionProperties, credentials);
			// Any connection failure that Connect absorbs ends up here as false.
			if (dbConnection == null)
			{
				return false;
			}
			var fullName = dbConnection.GetType().FullName;
			// For either SQL Server client type the major server version must be at least 9; for
			// example, "15.00.2000" parses to 15 and passes. Any other provider that opened a
			// connection is accepted.
			if (fullName == "System.Data.SqlClient.SqlConnection" || fullName == "Microsoft.Data.SqlClient.SqlConnection")
			{
				return ParseMssqlServerVersionString(dbConnection.ServerVersion) >= 9;
			}
			return true;
		}

		/// <summary>
		/// Returns an opened connection, or null when creation gives null or opening fails.
		/// Type-initialization and file-load errors are rethrown, so problems with the provider
		/// assembly still reach the caller instead of reading as an unsupported source.
		/// </summary>
		private static DbConnection Connect(ConnectionFactory connectionProvider, ConnectionProperties connectionProperties, DataSourceCredentials? creds)
		{
			try
			{
				DbConnection dbConnection = connectionProvider.CreateConnection(connectionProperties, creds.GetValueOrDefault());
				dbConnection?.Open();
				return dbConnection;
			}
			catch (TypeInitializationException)
			{
				throw;
			}
			catch (FileLoadException)
			{
				throw;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Only expression connect strings are changed: the expression is evaluated, and the result
		/// is treated as a possible connection-string name. The returned copy has a Default type;
		/// any other input comes back as the same instance.
		/// </summary>
		internal static ConnectionProperties PrepareConnectionProperties(IServiceProvider serviceProvider, ConnectionProperties connectionProperties)
		{
			if (connectionProperties.ConnectStringType == ConnectStringType.Expression)
			{
				var expressionEvaluatorService = serviceProvider.FindService<IExpressionEvaluatorService>();
				// When no evaluator service exists, the raw expression text is used as the string.
				string text = ((expressionEvaluatorService != null) ? expressionEvaluatorService.Evaluate(connectionProperties.ConnectString)?.ToString() : ((string)connectionProperties.ConnectString));
				IPackageService service = serviceProvider.FindService<IPackageService>();
				string connectionString;
				if (service != null)
				{
					ConnectionStringSettings connectionStringSettings = (from x in service.GetConnectionStringSettings()
						where x.Name.Equals(text)
						select x).FirstOrDefault();
					// The setting name must match exactly; if no setting matches, the evaluated
					// text itself is taken as the connection string.
					connectionString = ((connectionStringSettings == null) ? text : connectionStringSettings.ConnectionString);
				}
				else
				{
					connectionString = ConnectionStringNames.GetConnectionString(text);
				}
				var expressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(connectionString);
				connectionProperties = new ConnectionProperties
				{
					ConnectString = expressionInfo,
					ConnectStringType = ConnectStringType.Default,
					DataProvider = connectionProperties.DataProvider,
					IntegratedSecurity = connectionProperties.IntegratedSecurity,
					Prompt = connectionProperties.Prompt
				};
			}
			return connectionProperties;
		}

		/// <summary>
		/// Reads credentials from the cache on the owner's UI thread and returns null when none are
		/// cached for this data source.
		/// </summary>
		private static DataSourceCredentials? GetCredentials(IServiceProvider serviceProvider, DataSource dataSource, Control owner)
		{
			DataSourceCredentials? credential = null;
			IDIContainer? diContainer = GetDiContainer(serviceProvider);
			if (diContainer == null)
			{
				return null;
			}
			IUIThreadInvoker uiThreadInvoker = diContainer.GetRequiredService<IUIThreadInvokerFactory>().Create(owner);
			credential = null;
			uiThreadInvoker.Invoke(delegate
			{
				CredentialsCacheService credentialsCacheService = diContainer.GetRequiredService<CredentialsCacheService>();
				if (credentialsCacheService != null)
				{
					credential = credentialsCacheService.GetCredentials(dataSource);
				}
			});
			return credential;
		}

		/// <summary>
		/// Only the text before the first dot is parsed; for example, "9.00.1399" gives 9, and a
		/// non-numeric prefix gives -1, which fails the version check.
		/// </summary>
		private static int ParseMssqlServerVersionString(string serverVersion)
		{
			if (int.TryParse(serverVersion.Split(new char[] { '.' })[0], out var result))
			{
				return result;
			}
			return -1;
		}

		private static bool QueryDesignerSupportedDataProvider(string dataProvider)
		{
			if (GlobalServices.Instance.EnsureConfigurationManager(null) is IConfigurationManager configurationManager)
			{
				// The first provider whose name matches, ignoring case, decides the result; when
				// no provider matches, FirstOrDefault gives false.
				return configurationManager.DataProviders.Cast<DataProviderInfo>().Where((DataProviderInfo dataProviderInfo) => string.Equals(dataProviderInfo.InvariantName, dataProvider, StringComparison.InvariantCultureIgnoreCase)).Select(delegate(DataProviderInfo dataProviderInfo)
				{
					var dataProviderInfo2 = dataProviderInfo;
					return dataProviderInfo2.QueryDesignerSupported;
				})
					.FirstOrDefault();
			}
			return false;
		}
}

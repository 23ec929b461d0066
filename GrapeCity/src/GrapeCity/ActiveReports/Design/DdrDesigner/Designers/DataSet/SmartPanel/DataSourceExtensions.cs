/*
 * Extension methods on the page report DataSource used by the data set smart panel.
 * GetConnectionProperties is the shared first step: a non-empty DataSourceReference is resolved as
 * a shared data source through the ResourceLocator, otherwise the embedded properties are used.
 * From there the class checks whether the SchemaProvider service knows a provider and fetches
 * credentials for providers that take them. It also decides whether the visual query designer may
 * be used, which for the SQL and JSON providers means opening a real connection. The private
 * helpers support that decision: credential injection, server version parsing, a schema probe and
 * a configuration lookup.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
    /// <summary>
    /// ConnectionProperties reading extension for the Datasource class
    /// </summary>
    internal static partial class DataSourceCommonExtensions
    {
        /// <summary>
        /// A ConnectionProperties from the Datasource, for all types of Datasources.
        /// </summary>
        /// <param name="currentDataSource">the datasource object</param>
        /// <param name="locator">the resource locator, used to load a shared datasource as a ConnectionProperties</param>
        /// <returns>the ConnectionProperties</returns>
        internal static ConnectionProperties GetConnectionProperties(this DataSource currentDataSource, ResourceLocator locator)
        {
            // A reference takes precedence, and any embedded ConnectionProperties are then
            // ignored.
            if (!string.IsNullOrEmpty(currentDataSource.DataSourceReference))
            {
                return SharedDataSourceTools.GetSharedDataSourceConnectionProperties(locator, currentDataSource.DataSourceReference);
            }
            return currentDataSource.ConnectionProperties;
        }
    }

    /// <summary>
    /// Extensions that provide access to GrapeCity.ActiveReports.PageReportModel.DataSource properties.
    /// </summary>
    internal static class DataSourceExtensions
    {
        /// <summary>
        /// Returns empty credentials without prompting when no connection properties are found or
        /// the provider is JSON, XML or CSV (ignoring case); all other providers go to
        /// CredentialsResolver.
        /// </summary>
        internal static Credentials GetCredentials(this DataSource dataSource, IServiceProvider serviceProvider, Control iparent)
        {
            var connectionProperties = dataSource.ConnectionProperties;
            if (!string.IsNullOrEmpty(dataSource.DataSourceReference))
            {
                // A shared data source that cannot be loaded leaves the properties null, which
                // leads to the empty-credentials branch below.
                var shared = GrapeCity.ActiveReports.Rendering.Tools.DataSourceTools.LoadSharedDataSource((ResourceLocator)serviceProvider.GetService(typeof(ResourceLocator)), dataSource.DataSourceReference);
                connectionProperties = shared?.ConnectionProperties;
            }
            if (connectionProperties == null ||
                connectionProperties.DataProvider.Equals("JSON", StringComparison.InvariantCultureIgnoreCase) ||
                connectionProperties.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase) ||
                connectionProperties.DataProvider.Equals("CSV", StringComparison.InvariantCultureIgnoreCase))
                return new Credentials(string.Empty, string.Empty);

            // The resolver gets a new data source that holds only the name and the four connection
            // settings copied here, not the caller's object or the shared source.
            var ds = new DataSource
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

            return CredentialsResolver.GetCredentials(serviceProvider, ds, iparent, false);
        }

        internal static bool IsSupportedDataProvider(this DataSource dataSource, IServiceProvider serviceProvider)
        {
            // False when there is no SchemaProvider service or no connection properties; otherwise
            // true when any available provider's InvariantName equals this provider, ignoring
            // case.
            var sch = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
            if (sch == null)
                return false;

            var connectionProperties = dataSource.GetConnectionProperties(serviceProvider.GetService<ResourceLocator>());
            if (connectionProperties == null)
            {
                return false;
            }
            var myDataProvider = connectionProperties.DataProvider;
            return sch.AvailableDataProviders.Any(i => string.Equals(i.InvariantName, myDataProvider, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Queries the designer supported.
        /// </summary>
        /// <param name="dataSource">The DataSource object.</param>
        /// <param name="sp">The service provider.</param>
        /// <param name="schemaResult">An already obtained schema result, if any.</param>
        /// <returns></returns>
        internal static bool IsVqdSupported(this DataSource dataSource, IServiceProvider sp, DataSchemaResult schemaResult = null)
        {
            // Checks run in order: null source, missing connection properties, the configuration
            // flag, and then a live connection test for SQL and JSON only.
            if (dataSource == null)
            {
                return false;
            }

            var locator = sp.GetService<ResourceLocator>();
            var connectionProperties = dataSource.GetConnectionProperties(locator);
            if (connectionProperties == null)
            {
                return false;
            }

            // Providers whose configuration entry does not allow the query designer, or that have
            // no entry, are rejected before any connection is tried.
            if (!QueryDesignerSupportedDataProvider(connectionProperties.DataProvider)) return false;

            // Exact, case-sensitive match; every other provider that passed the configuration
            // check is accepted without connecting.
            if (connectionProperties.DataProvider != "SQL" && connectionProperties.DataProvider != "JSON")
            {
                return true;
            }

            var sch = sp.GetService(typeof(SchemaProvider)) as SchemaProvider;
            if (sch == null)
            {
                return false;
            }

            // The using block disposes the connection on every return and exception path.
            using (var connection = GrapeCity.ActiveReports.ReportsCore.Data.DataProviders.DataProviderFactories.GetFactory(connectionProperties.DataProvider, sch.AvailableDataProviders).CreateConnection())
            {
                if (connection == null)
                {
                    return false;
                }

                try
                {
                    var evaluationService = sp.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;

                    GrapeCity.Enterprise.Data.Expressions.ExpressionInfo con;
                    // For an external connect string the stored value is a name. It is evaluated
                    // when an evaluator exists, then looked up by exact name in the package's
                    // connection string settings, and the result is parsed as an expression again.
                    // A name that is not found is used as the connection string itself.
                    if (connectionProperties.ConnectStringType == ConnectStringType.External)
                    {
                        //Here we have external connection string name, that we should expand to the connection string
                        //itself.
                        var externalConnectionStringName = evaluationService != null
                            ? evaluationService.Evaluate(connectionProperties.ConnectString)?.ToString()
                            : (string)connectionProperties.ConnectString;

                        string conn_str_temp;
                        var packageService = sp.GetService<Design.ArDesigner.IPackageService>();
                        if (packageService != null)
                        {
                            var connSettings = packageService.GetConnectionStringSettings().FirstOrDefault(cp => cp.Name.Equals(externalConnectionStringName));
                            conn_str_temp = connSettings == null ? externalConnectionStringName : connSettings.ConnectionString;
                        }
                        else
                        {
                            // Without a package service, the name is resolved through
                            // ConnectionStringNames instead.
                            conn_str_temp = GrapeCity.ActiveReports.ReportsCore.Data.ConnectionStringNames.GetConnectionString(externalConnectionStringName);
                        }
                        con = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(conn_str_temp);
                    }
                    else
                    {
                        //In other cases we have connection string or expression on connection string
                        con = connectionProperties.ConnectString;
                    }

                    // The final evaluation yields plain text; a null result becomes an empty
                    // connection string below.
                    var cs = evaluationService != null
                        ? evaluationService.Evaluate(con)?.ToString()
                        : (string)con;
                    if (connectionProperties.DataProvider == "SQL")
                    {
                        // Only SQL connections get the cached user name and password added.
                        cs = AddCredentials(dataSource, serviceProvider: sp, cs: cs);
                    }

                    connection.ConnectionString = cs ?? string.Empty;
                    // Opening the connection is the actual test; any failure other than the two
                    // rethrown exception types makes the method return false.
                    connection.Open();
                    if (connectionProperties.DataProvider == "JSON")
                    {
                        // For JSON, a schema the caller already has is enough; otherwise a probe
                        // request to the schema provider decides.
                        return schemaResult != null || CheckSchemaExists(dataSource, sch);
                    }
                }
                catch (TypeInitializationException)
                {
                    // Type initialization and assembly load failures are rethrown rather than
                    // reported as unsupported.
                    throw;
                }
                catch (System.IO.FileLoadException)
                {
                    throw;
                }
                catch (Exception)
                {
                    return false;
                }
                // Only SQL reaches this line. Major version 9 or above passes: "12.00.2000" parses
                // to 12 and passes, "8.00.194" gives 8 and fails, and an unparsable prefix gives
                // -1 and fails.
                return ParseMssqlServerVersionString((connection as System.Data.SqlClient.SqlConnection).ServerVersion) >= 9;
            }
        }

        ///<summary>
        /// Check if schema available for the given <paramref name="dataSource"/> with some dummy query.
        /// </summary>
        /// <param name="dataSource">Datasource used</param>
        /// <param name="sch">schema provider</param>
        /// <returns>If any schema exists or not</returns>
        private static bool CheckSchemaExists(DataSource dataSource, SchemaProvider sch)
        {
            // Probes with the fixed command text "$" and default credentials; any non-null schema
            // counts as existing.
            var cmd = new Query { CommandText = "$" };
            var schema = sch.GetSchema(dataSource, cmd, default(Credentials));
            return schema != null;
        }

        /// <summary>
        /// Adds the credentials.
        /// </summary>
        /// <param name="ds">The ds.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="cs">The cs.</param>
        /// <returns></returns>
        private static string AddCredentials(DataSource ds, IServiceProvider serviceProvider, string cs)
        {
            // With no CredentialsCacheService, or no cached entry for this data source, the string
            // is returned unchanged.
            var credentials = (serviceProvider.GetService(typeof(CredentialsCacheService)) as CredentialsCacheService)?.GetCredentials(ds);
            if (credentials != null)
            {
                var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(cs);
                // Setting the keys through the builder replaces any user or password already
                // present in the string.
                builder["User Id"] = credentials.Value.UserName;
                builder["Password"] = credentials.Value.Password;
                return builder.ConnectionString;
            }

            return cs;
        }

        /// <summary>
        /// Expected format: 
        /// 12.00.2000
        /// </summary>
        /// <param name="version"></param>
        private static int ParseMssqlServerVersionString(string version)
        {
            int majorVersion;
            // Only the text before the first dot is parsed; a parse failure gives -1, which is
            // below any real version.
            var result = int.TryParse(version.Split('.')[0], out majorVersion);
            return result ? majorVersion : -1;
        }

        private static bool QueryDesignerSupportedDataProvider(string dataProvider)
        {
            var criteria = dataProvider;
            // With no configuration manager, every provider is treated as unsupported.
            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
            if (configurationManager != null)
            {
                // The first entry whose InvariantName matches, ignoring case, supplies
                // QueryDesignerSupported; with no match, FirstOrDefault yields false.
                return configurationManager.DataProviders.Cast<GrapeCity.ActiveReports.Configuration.DataProviderInfo>().
                    Where(i => string.Equals(i.InvariantName, criteria, StringComparison.InvariantCultureIgnoreCase)).
                    Select(i => i.QueryDesignerSupported).FirstOrDefault();
            }

            return false;
        }
    }
}

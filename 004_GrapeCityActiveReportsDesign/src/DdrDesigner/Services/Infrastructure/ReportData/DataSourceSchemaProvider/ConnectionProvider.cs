/*
 * Opens data provider connections and builds commands for the designer from connection properties,
 * a query and credentials. Both public paths go through the private CreateConnection, which passes
 * the credentials, a resource locator and a callback from GetCommandLocateDataFn to the provider
 * factory. That callback lets a provider ask the designer's data source locator for data by data
 * set name, falling back to a temporary data set built from the query. CreateCommand then fills in
 * text, timeout, type and parameters, using a provider-specific parameter adapter when the factory
 * offers one. Services are resolved from the stored provider on each access.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceSchemaProvider
{
    using LocateDataSourceArgs = GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs;
    /// <summary>
    /// Provides methods for getting connection by connection properties.
    /// </summary>
    internal class ConnectionProvider : IConnectionProvider
    {
        private IServiceProvider cmi;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionProvider"/> class.
        /// </summary>
        /// <param name="services">Service provider.</param>
        public ConnectionProvider(IServiceProvider services)
        {
            cmi = services;
        }

        private IDataProvidersFactory DataProviders => cmi.GetService<IDataProvidersFactory>();

        private ResourceLocator ResourceLocator => cmi.FindService<ResourceLocator>();

        /// <summary>
        /// Can be null, in which case GetCommandLocateDataFn supplies no callback.
        /// </summary>
        private IDataSourceLocator DataSourceLocator => cmi.FindService<IDataSourceLocator>();

        /// <summary>
        /// Creates a connection to be used with connection properties without query.
        /// </summary>
        /// <param name="connectionProperties">Connection properties to use.</param>
        /// <param name="credentials">Credentials to use.</param>
        /// <returns><see cref="DbConnection"/> instance.</returns>
        public DbConnection CreateConnection(ConnectionProperties connectionProperties, Credentials credentials)
        {
            // No query is given, so the callback can only find data sets by name in the locator's
            // report.
            return CreateConnection(connectionProperties, credentials, GetCommandLocateDataFn(query: null));
        }

        /// <summary>
        /// Creates a command to be used with connection properties and query.
        /// </summary>
        /// <param name="connectionProperties">Connection properties to use.</param>
        /// <param name="query">Database query to set.</param>
        /// <param name="credentials">Credentials to use when creating command.</param>
        /// <returns><see cref="DbCommand"/> instance.</returns>
        public DbCommand CreateCommand(ConnectionProperties connectionProperties, DbQuery query, Credentials credentials)
        {
            if (connectionProperties == null)
            {
                throw new ArgumentNullException("connectionProperties");
            }

            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            // The callback captures this query, so a provider asking for a data set name that is
            // not in the report gets one built from it.
            var connection = this.CreateConnection(connectionProperties, credentials, GetCommandLocateDataFn(query));
            // A null connection, whether from null properties or from a provider that creates
            // none, yields a null command.
            if (connection == null)
            {
                return null;
            }

            var command = connection.CreateCommand();
            if (command == null)
            {
                throw new Exception("CreateCommand returned a null object.");
            }

            // The connection is attached only when the provider left the command unbound.
            if (command.Connection == null)
            {
                command.Connection = connection;
            }

            try
            {
                command.CommandText = query.CommandText;
                command.CommandTimeout = query.Timeout;
                command.CommandType = query.CommandType;

                // Parameters are applied only for a non-null, non-empty array.
                if (query.Parameters is { Length: > 0 })
                {
                    SetCommandParameters(this.DataProviders.GetAdapter(connectionProperties.DataProvider) as IDbCommandParametersAdapter, query.Parameters, command);
                }

                return command;
            }
            catch (Exception e)
            {
                // Any failure while configuring the command returns null. The one exception is a
                // DataException whose runtime type is named ExcelDataProviderException, which
                // propagates to the caller.
                if (e is DataException && e.GetType().Name == "ExcelDataProviderException")
                {
                    throw;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates a data source connection with the specified connection properties and credentials.
        /// </summary>
        /// <param name="connectionProperties">The properties to create the connection with.</param>
        /// <param name="credentials">The credentials used to create the connection.</param>
        /// <param name="locateDataSource">Callback function, called when the data provider attempts to locate data source.</param>
        /// <returns>The created connection.</returns>
        private DbConnection CreateConnection(ConnectionProperties connectionProperties, Credentials credentials, Action<LocateDataSourceArgs> locateDataSource)
        {
            if (connectionProperties == null)
            {
                return null;
            }

            try
            {
                // Empty credentials map to LoginPasswordCredentials.Empty. The callback is passed
                // on even when it is null.
                return DataProviders.CreateConnection(
                    connectionProperties,
                    credentials.AreEmpty ? LoginPasswordCredentials.Empty : new LoginPasswordCredentials(credentials.UserName, credentials.Password),
                    this.ResourceLocator,
                    locateDataSource!);
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null when no data source locator service is available. The returned callback
        /// reads the locator's report when it runs, not when it is built, and returns without data
        /// when that report is null.
        /// </summary>
        private Action<LocateDataSourceArgs>? GetCommandLocateDataFn(DbQuery? query)
        {
            if (!(DataSourceLocator is { } locatorService))
            {
                return null;
            }

            return args =>
            {
                var report = locatorService.Report;
                if (report is null)
                {
                    return;
                }

                // A data set in the report with the requested name takes precedence. Otherwise one
                // is built from the captured query, or the value is null when there is no query.
                var dataSet = report.DataSets.FirstOrDefault(x => x.Name == args.Name) ?? CreateDataSet(query, args);
                // Provider parameters are copied by name and value into data engine parameters for
                // the locator.
                var data = LocateDataSourceArgsFactory.Create(
                    report, dataSet,
                    args.Parameters.Select(x => new GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter(x.ParameterName, x.Value)).ToArray());
                locatorService.LocateDataSource(data);
                // Only a located result is handed back, and otherwise the provider's arguments are
                // left unchanged.
                if (data.Data is not null)
                {
                    args.SetData(data.Data);
                }
            };
        }

        /// <summary>
        /// The temporary data set is not added to any report. It only carries the query's text,
        /// mapped command type and timeout under the requested name.
        /// </summary>
        private static GrapeCity.ActiveReports.PageReportModel.DataSet? CreateDataSet(DbQuery? query, LocateDataSourceArgs args)
        {
            if (query is null)
            {
                return null;
            }

            return new GrapeCity.ActiveReports.PageReportModel.DataSet
            {
                Name = args.Name,
                Query =
                {
                    CommandText = query.CommandText!,
                    CommandType = MapCommandType(query.CommandType),
                    Timeout = query.Timeout,
                },
            };
        }

        /// <summary>
        /// Creates a command builder of the specified data provider.
        /// </summary>
        /// <param name="dataProviderName">Data provider name.</param>
        /// <returns>A new <see cref="DbCommandBuilder"/> instance of the specified data provider.</returns>
        public DbCommandBuilder CreateCommandBuilder(string dataProviderName)
        {
            var factory = this.DataProviders.GetFactory(dataProviderName);
            return factory.CreateCommandBuilder();
        }

        /// <summary>
        /// Follows the same two paths as DataSourceHelper.SetCommandParameters, but values are used
        /// as given rather than evaluated. The adapter path keeps the first parameter per name and
        /// passes its value unchanged. The direct path clears existing parameters, adds every
        /// parameter in order, and turns null values into DBNull.
        /// </summary>
        private static void SetCommandParameters(IDbCommandParametersAdapter adapter, DbQueryParameter[] queryParameters, DbCommand command)
        {
            if (adapter != null)
            {
                var commandParameters = new System.Collections.Generic.List<CommandParameter>();
                foreach (var queryParameter in queryParameters)
                {
                    if (Enumerable.All(commandParameters, p => p.Name != queryParameter.Name) && queryParameter != null)
                    {
                        var queryParameterCommandParameter = new CommandParameter(queryParameter.Name, queryParameter.Value);
                        commandParameters.Add(queryParameterCommandParameter);
                    }
                }

                adapter.SetParameters(command, commandParameters);
            }
            else
            {
                command.Parameters.Clear();
                foreach (var queryParameter in queryParameters)
                {
                    var commandParameter = command.CreateParameter();
                    commandParameter.ParameterName = queryParameter.Name;
                    commandParameter.Value = queryParameter.Value ?? DBNull.Value;
                    command.Parameters.Add(commandParameter);
                }
            }
        }

        private static GrapeCity.ActiveReports.PageReportModel.QueryCommandType MapCommandType(CommandType adoCommandType)
        {
            // Text, TableDirect and StoredProcedure map one to one, and any other value falls back
            // to Text.
            return adoCommandType switch
            {
                CommandType.Text => GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text,
                CommandType.TableDirect => GrapeCity.ActiveReports.PageReportModel.QueryCommandType.TableDirect,
                CommandType.StoredProcedure => GrapeCity.ActiveReports.PageReportModel.QueryCommandType.StoredProcedure,
                _ => GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text,
            };
        }
    }
}

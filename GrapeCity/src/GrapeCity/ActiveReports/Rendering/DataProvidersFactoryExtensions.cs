/*
 * Builds ADO.NET connections and commands for a report query, using the factory and optional
 * adapter that an IDataProvidersFactory returns for the connection's data provider.
 * CreateConnection evaluates the connect string expression and can resolve it as an external
 * connection string. It then applies the string, a resource-loading delegate and credentials to a
 * new connection. CreateCommand calls CreateConnection, sets the command's text, timeout and type
 * from the query, and merges the query's declared parameters with the supplied data parameters. It
 * binds them through the adapter or through the command's own parameter collection. The connection
 * is returned unopened inside the command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Extensions for system DataProvidersFactory
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DataProvidersFactoryExtensions
    {
        /// <summary>
        /// Appended as the key setting to Excel provider connection strings that do not already
        /// contain one.
        /// </summary>
        const string LicenseKey = "LICENSE_KEY_PLACEHOLDER";

        /// <summary>
        /// Creates a command object in database.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DbCommand CreateCommand(this IDataProvidersFactory dbFactories, ConnectionProperties connectionProperties,
            Query query, Func<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo, object> evalFunc, GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter[] dataParams, ResourceLocator resourceLocator, Tuple<string, string> credentials, Func<GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter[], object> locateDataSource)
        {
            var dp = connectionProperties.DataProvider;
            var conn = CreateConnection(dbFactories, connectionProperties, evalFunc, resourceLocator, credentials);
            var adapter = dbFactories.GetAdapter(dp);
            var command = conn.CreateCommand();
            // A provider's CreateCommand may leave Connection unset, so it is assigned here to
            // make the command usable.
            if (command.Connection == null)
            {
                command.Connection = conn;
            }
            // The evaluated command text is cast to string, so evalFunc must return a string or
            // null for it, or the cast throws.
            command.CommandText = (string)evalFunc(query.CommandText);
            command.CommandTimeout = query.Timeout;
            command.CommandType = MapCommandType(query.CommandType);
            // Each declared query parameter takes the supplied data parameter with the same name,
            // ignoring case, or else a new one built from its own evaluated value. For example,
            // query parameter "id" with data parameter "ID"=5 yields ID=5. With no declared
            // parameters, dataParams pass through unchanged.
            var queryDataParameters = query.QueryParameters != null ? query.QueryParameters.Select(a =>
            {
                var queryParameter = a;
                var p = dataParams != null
                    ? dataParams.FirstOrDefault(by => string.Equals(by.Name, queryParameter.Name, StringComparison.OrdinalIgnoreCase))
                    : default(GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter);
                // DataParameter is a value type here, so "no match" shows up as a default instance
                // with a null Name.
                return (p.Name != null) ? p : new GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter(queryParameter.Name, evalFunc(queryParameter.Value));
            }).ToArray() : dataParams;
            // Only IExDbCommand commands get the callback, and it captures the merged parameters
            // so locating the data source sees the same values the command binds.
            if (locateDataSource != null)
            {
                if (command is IExDbCommand exCommand)
                {
                    exCommand.LocateDataSource = () => locateDataSource(queryDataParameters);
                }
            }
            // Binding happens only when the query declares at least one parameter, so
            // passed-through dataParams alone are never bound.
            if (query.QueryParameters != null && query.QueryParameters.Any())
            {
                SetCommandParameters(queryDataParameters, command, adapter);
            }
            return command;
        }

        /// <summary>
        /// Creates a connection object in database.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DbConnection CreateConnection(this IDataProvidersFactory dbFactories, ConnectionProperties connectionProperties,
            Func<ExpressionInfo, object> evalFunc, ResourceLocator resourceLocator, Tuple<string, string> credentials)
        {
            var dp = connectionProperties.DataProvider;
            var fac = dbFactories.GetFactory(dp);
            var adapter = dbFactories.GetAdapter(dp);
            // A missing factory throws before any connection exists; a missing adapter is allowed
            // and handled by the fallbacks below.
            if (fac == null)
            {
                throw DataProcessingException.DataProviderNotFound(dp);
            }
            var conn = fac.CreateConnection();
            var connectionString = EvaluateExpressionAsString(connectionProperties.ConnectString, evalFunc);
            // External connect strings are resolved only when the factory also implements
            // IConnectionStringProvider; otherwise the evaluated text is used as is.
            if (dbFactories is IConnectionStringProvider conStrProvider && connectionProperties.ConnectStringType == ConnectStringType.External)
            {
                connectionString = conStrProvider.GetExternalConnectionString(connectionString);
            }
            // The adapter's own setter is preferred when it declares support; otherwise the
            // standard ConnectionString property is assigned.
            if (adapter != null && adapter.IsSetConnectionStringSupported)
            {
                adapter.SetConnectionString(conn, connectionString);
            }
            else
            {
                conn.ConnectionString = connectionString;
            }

            var connType = conn?.GetType();
            if (connType != null)
            {
                // The type is matched by full name, and the "key=" test is case-insensitive, so an
                // existing key is kept and an empty string gets none.
                if (connType.FullName == "GrapeCity.ActiveReports.Core.DataProviders.Excel.ExcelConnection" && !string.IsNullOrEmpty(conn.ConnectionString) && !conn.ConnectionString.ToLower().Contains("key="))
                {
                    conn.ConnectionString += $";key={LicenseKey}";
                }

                // Any connection type exposing a ResourceLocator property receives a delegate that
                // opens named data files through the given locator. That property must accept
                // Func<string, Stream>, or SetValue throws.
                var resLoaderProp = connType.GetProperty("ResourceLocator");
                if (resLoaderProp != null)
                {
                    Func<string, System.IO.Stream> func = (string a) =>
                     resourceLocator.GetResource(new ResourceInfo(a, ResourceType.DataFile)).Value;
                    resLoaderProp.SetValue(conn, func);
                }
            }

            // Credentials are applied only when supplied and the adapter reports support for them.
            if (credentials != null && adapter != null && adapter.IsCredentialsSupported) 
            {
                adapter.SetCredentials(conn, credentials.Item1, credentials.Item2);
            }


            return conn;
        }

        private static string EvaluateExpressionAsString(ExpressionInfo expressionInfo, Func<ExpressionInfo, object> evalFunc)
        {
            if (expressionInfo == null)
                return string.Empty;

            // Constants are evaluated without evalFunc, and a null constant becomes an empty
            // string.
            if (expressionInfo.IsConstant)
                // Non strict mode. Allows assignment of null.
                return (ExpressionExtensions.EvalConst(expressionInfo, false) ?? string.Empty).ToString();

            // eval or return empty string
            return evalFunc != null ? Convert.ToString(evalFunc(expressionInfo)) : String.Empty;
        }

        /// <summary>
        /// Any value outside the three known kinds throws.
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
            }

            throw new Exception("Unexpected QueryCommandType: " + commandType);
        }

        private static void SetCommandParameters(IEnumerable<GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter> queryParameters, DbCommand dbCommand,
            IDbConnectionAdapter adapter)
        {
            // On the adapter path, duplicate names are dropped with a case-sensitive comparison
            // that keeps the first occurrence. For example, a=1, a=2, A=3 sends a=1 and A=3.
            if (adapter != null && adapter is IDbCommandParametersAdapter setCommandParameterAdapter)
            {
                var parameters = new List<DbCommandParameter>();
                foreach (var queryParameter in queryParameters)
                {
                    if (!parameters.Any(cp => cp.Name == queryParameter.Name))
                        parameters.Add(new DbCommandParameter(queryParameter.Name, queryParameter.Value));
                }
                setCommandParameterAdapter.SetParameters(parameters, dbCommand);
            }
            else
            {
                // try to add parameters to the command
                try
                {
                    // Clearing first stops parameters from an earlier binding from accumulating on
                    // the command.
                    dbCommand.Parameters.Clear();
                    foreach (var queryParameter in queryParameters)
                    {
                        var parameter = dbCommand.CreateParameter();
                        parameter.ParameterName = queryParameter.Name;
                        // Null values become DBNull.Value, which ADO.NET uses to denote a database
                        // null.
                        parameter.Value = queryParameter.Value ?? DBNull.Value;
                        dbCommand.Parameters.Add(parameter);
                    }
                }
                catch (NotSupportedException)
                {
                    // this version of provider doesn't support parameters.
                }
            }
        }
    }
}

/*
 * Checks whether a report data source's connection settings work and returns a
 * ConnectionTestResult instead of throwing for the checked failures. A data source reference is
 * first replaced by the shared data source loaded through the configured resource locator. The
 * connection properties and provider name are then validated, and a connection is built by the
 * provider factory. That call is given an expression evaluator bound to the supplied parameters
 * and a callback that resolves data file names. The connection is opened; SQL and OLEDB also list
 * the database or catalog names, while CSV, JSON and XML read one record. Errors while building
 * the connection map to ConnectionStringError, and errors while opening or reading map to
 * OpenError.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Aspnet.Designer.Support
{
    internal static class DataSourceConnectionTester
    {
        /// <summary>
        /// Data file names starting with these prefixes are not resolved through the resource
        /// locator in the data file callback.
        /// </summary>
        private const string _http = "http://";
        private const string _https = "https://";

        internal class ConnectionTestResult
        {
            public ResultCodes Code { get; set; }
            public string Error { get; set; }

            /// <summary>
            /// Set only by Ok; filled for SQL and OLEDB, null for other providers.
            /// </summary>
            public string[] Databases
            {
                get;
                private set;
            }

            public static ConnectionTestResult Ok(string[] databases = null) => new ConnectionTestResult { Code = ResultCodes.OK, Databases = databases };

            public static ConnectionTestResult InvalidDataProvider(string dataProvider) =>
                new ConnectionTestResult { Code = ResultCodes.InvalidDataProvider, Error = "The " + dataProvider + " was not found." };
            public static ConnectionTestResult InvalidExpressionInConnectionString() =>
                new ConnectionTestResult { Code = ResultCodes.InvalidExpressionInConnectionString, Error = "Invalid expression in connection string." };
            public static ConnectionTestResult ConnectionPropertiesNotSpecified() =>
                new ConnectionTestResult { Code = ResultCodes.ConnectionPropertiesNotSpecified, Error = "Invalid connection properties." };
            public static ConnectionTestResult OpenError(string errorMessage) =>
                new ConnectionTestResult { Code = ResultCodes.OpenError, Error = errorMessage };
            public static ConnectionTestResult ConnectionStringError(string errorMessage) =>
                new ConnectionTestResult { Code = ResultCodes.ConnectionStringError, Error = errorMessage };
            public static ConnectionTestResult SharedDataSourceNotFound(string dataSource) =>
                new ConnectionTestResult { Code = ResultCodes.SharedDataSourceNotFound, Error = "Shared data source not found (" + dataSource + ")." };
        }

        internal enum ResultCodes
        {
            OK = 0,
            InvalidDataProvider = 1,
            InvalidExpressionInConnectionString = 2,
            ConnectionPropertiesNotSpecified = 3,
            OpenError = 4,
            ConnectionStringError = 5,
            SharedDataSourceNotFound = 6
        }

        /// <summary>
        /// Checks run in order and the first failing one decides the result code.
        /// </summary>
        public static ConnectionTestResult TestConnection(DesignerConfiguration config, ConnectionOptions options)
        {
            var dataProviders = config.DataProvidersFactory;
            var ds = options.DataSource;
            var ds_ref = ds.DataSourceReference;
            // A non-empty reference makes the shared definition replace the inline data source
            // entirely.
            if (!String.IsNullOrEmpty(ds_ref))
            {
                using (var stream = config.ResourceLocator.GetResource(new ResourceInfo(ds_ref, ResourceType.DataSource)))
                {
                    ds = DataSourceTools.LoadSharedDataSource(stream);
                    // A stream that does not load into a data source gives
                    // SharedDataSourceNotFound with the reference name in the message.
                    if (ds is null)
                    {
                        return ConnectionTestResult.SharedDataSourceNotFound(ds_ref);
                    }
                }
            }

            var connProps = ds.ConnectionProperties;
            if (connProps is null)
            {
                return ConnectionTestResult.ConnectionPropertiesNotSpecified();
            }

            if (String.IsNullOrEmpty(connProps.DataProvider))
            {
                return ConnectionTestResult.InvalidDataProvider(connProps.DataProvider ?? String.Empty);
            }

            // Upper-cased so the provider checks and the switch below match regardless of case,
            // e.g. "json" becomes "JSON".
            var dataProvider = connProps.DataProvider.ToUpperInvariant();

            //DataSources don't support expression binding except these extension
            if (dataProvider == "JSON" ||
                dataProvider == "XML")
            {
                // Only JSON and XML connection strings have their expressions validated before a
                // connection is attempted.
                if (!connProps.ConnectString.IsValid())
                {
                    return ConnectionTestResult.InvalidExpressionInConnectionString();
                }
            }                       

            // The factory is looked up by the upper-cased name and then by the name as written, so
            // either spelling of a registration is found.
            if (dataProviders.GetFactory(dataProvider) is null &&
                dataProviders.GetFactory(connProps.DataProvider) is null)
            {
                return ConnectionTestResult.InvalidDataProvider(connProps.DataProvider);
            }

            // Each connection string expression is compiled and evaluated with the request's
            // parameters, or with no parameters when none were sent.
            Func<ExpressionInfo, object> eval =
                expression => Eval.Compile(expression, null)
                    .Invoke((Eval.CreateContext(options.Parameters != null ? new ExpressionParameters(options.Parameters) : null))).ToObject();

            DbConnection conn;
            try
            {
                // Any exception while the provider builds the connection, including one thrown by
                // the data file callback below, becomes ConnectionStringError with the exception's
                // message.
                conn = dataProviders.CreateConnection(connProps, eval, LoginPasswordCredentials.Empty,
                    new ResourceLocatorAdapter(config.ResourceLocator), args =>
                    {
                        // A configured LocateDataSource takes precedence over every name-based
                        // lookup.
                        if (config.LocateDataSource != null)
                        {
                            return config.LocateDataSource();
                        }

                        if (!string.IsNullOrEmpty(args.Name))
                        {
                            // Non-HTTP names go to the resource locator as data files. With no
                            // locator, or when it finds nothing, a FileNotFoundException carrying
                            // the name is thrown.
                            if (!args.Name.StartsWith(_http) && !args.Name.StartsWith(_https))
                            {
                                var source = config.ResourceLocator?.GetResource(
                                    new ResourceInfo(args.Name, ResourceType.DataFile));
                                if (source == null)
                                {
                                    throw new System.IO.FileNotFoundException(null, args.Name);
                                }
                                return source;
                            }
                        }
                        return null;
                    });
            }
            catch (Exception ex)
            {
                return ConnectionTestResult.ConnectionStringError(ex.Message);
            }

            try
            {
                conn.Open();
                switch (dataProvider)
                {
                    case "SQL":
                        // The schema collection name and column differ by provider; SQL lists
                        // "databases" by database_name, OLEDB lists "catalogs" by CATALOG_NAME.
                        return ConnectionTestResult.Ok(ReadRecords(conn, "databases", "database_name"));
                    case "OLEDB":
                        return ConnectionTestResult.Ok(ReadRecords(conn, "catalogs", "CATALOG_NAME"));
                    case "CSV":
                    case "JSON":
                    case "XML":
                        // JSON queries the root "$", XML queries "/", and CSV gets an empty
                        // command text.
                        var cmdText = GetQueryRootPath(dataProvider);
                        var cmdBehavior = GetCommandBehavior(dataProvider);
                        // Reading one record makes the provider fetch and parse the source; the
                        // data itself is discarded.
                        ReadRecord(conn, config, cmdText, cmdBehavior);
                        break;
                    default:
                        break;
                }

                // For providers without a case above, opening the connection is the whole test.
                return ConnectionTestResult.Ok();
            }
            catch (Exception ex)
            {
                return ConnectionTestResult.OpenError(ex.Message);
            }
            finally
            {
                // Runs after success and after a caught failure alike, so the connection is closed
                // whenever one was created.
                conn.Close();
            }
        }

        /// <summary>
        /// Matching is case-sensitive and expects the upper-cased provider names used by
        /// TestConnection.
        /// </summary>
        internal static string GetQueryRootPath(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
                return string.Empty;

            switch (dataSource)
            {
                case "JSON":
                    return "$";
                case "XML":
                    return "/";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// JSON and XML read a single row, since the test only needs proof that the data can be
        /// read.
        /// </summary>
        internal static CommandBehavior GetCommandBehavior(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
                return CommandBehavior.Default;
            switch (dataSource)
            {
                case "JSON":
                case "XML":
                    return CommandBehavior.SingleRow;
                default:
                    return CommandBehavior.Default;
            }
        }

        private static void ReadRecord(DbConnection connection, DesignerConfiguration config,
            string commandText = null, CommandBehavior commandBehavior = CommandBehavior.Default)
        {
            using (var cmd = connection.CreateCommand())
            {
                // Null keeps the command's own default text; an empty string, as for CSV, is still
                // assigned.
                if (commandText != null)
                {
                    cmd.CommandText = commandText;
                }

                using (var reader = cmd.ExecuteReader(commandBehavior))
                {
                     // The result of Read is ignored; only an exception counts as a failure.
                     reader.Read();
                }
            }
        }

        private static string[] ReadRecords(DbConnection connection, string schema, string columnName)
        {
            try
            {
                var dt = connection.GetSchema(schema);
                // Null and DBNull cells and non-string values are dropped. A null schema table
                // returns null rather than an empty array.
                return dt?.Rows.OfType<DataRow>().Select(dr => dr[columnName])
                    .Where(x => x != null && !(x is DBNull)).OfType<string>().ToArray();
            }
            catch
            {
                //if schema operation is not supported, just return an empty array.
            }

            // Reached when the schema call or column lookup throws, for example for an unknown
            // collection or column name.
            return Array.Empty<string>();
        }
    }
}

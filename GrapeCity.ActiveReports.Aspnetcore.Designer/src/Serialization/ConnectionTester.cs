/*
 * Checks whether a report data source can be reached and reports the outcome as a coded TestResult
 * instead of throwing. TestConnection resolves a shared data source reference through the resource
 * adapter when one is set. It then validates the connection properties and provider name, asks the
 * data providers factory to build a connection, and opens it. For SQL and OLEDB providers the open
 * connection is also asked for its databases or catalogs; for CSV, JSON and XML a one-row read of
 * the root is run. Once a connection has been created, it is closed whether the test passes or
 * fails.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using DataRow = System.Data.DataRow;
using LocateDataSourceArgs = GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class ConnectionTester
    {
        internal enum ResultCodes
        {
            OK = 0,
            InvalidDataProvider = 1,
            InvalidExpressionInConnectionString = 2,
            ConnectionPropertiesNotSpecified = 3,
            OpenError = 4,
            ConnectionStringError = 5,
            SharedDataSourceNotFound = 6,
        }

        /// <summary>
        /// Result of a connection test: Code is OK on success, Error holds a message for the other
        /// codes, and Databases can only be set through Ok because its setter is private.
        /// </summary>
        internal class TestResult
        {
            private ResultCodes _code;
            private string _error;
            private string[] _databases;

            public ResultCodes Code { get => _code; set => _code = value; }
            public string Error { get => _error; set => _error = value; }
            public string[] Databases { get => _databases; private set => _databases = value; }

            /// <summary>
            /// Databases stays null unless a schema lookup supplied names; for CSV, JSON, XML or
            /// any other provider, TestConnection calls Ok() with no list.
            /// </summary>
            public static TestResult Ok(string[] databases = null)
            {
                var testData = new TestResult { Code = ResultCodes.OK, Databases = databases };
                return testData;
            }

            /// <summary>
            /// TestConnection passes an empty string here when the provider name is null or empty,
            /// so the message then has nothing between "The" and "was".
            /// </summary>
            public static TestResult InvalidDataProvider(string dataProvider)
            {
                return new TestResult { Code = ResultCodes.InvalidDataProvider, Error = $"The {dataProvider} was not found." };
            }

            public static TestResult InvalidExpressionInConnectionString()
            {
                return new TestResult { Code = ResultCodes.InvalidExpressionInConnectionString, Error = $"Invalid expression in connection string." };
            }
            public static TestResult ConnectionPropertiesNotSpecified()
            {
                return new TestResult { Code = ResultCodes.ConnectionPropertiesNotSpecified, Error = $"Invalid connection properties." };
            }
            public static TestResult OpenError(string errorMessage)
            {
                return new TestResult { Code = ResultCodes.OpenError, Error = errorMessage };
            }
            public static TestResult ConnectionStringError(string errorMessage)
            {
                return new TestResult { Code = ResultCodes.ConnectionStringError, Error = errorMessage };
            }

            public static TestResult SharedDataSourceNotFound(string dataSource)
            {
                return new TestResult { Code = ResultCodes.SharedDataSourceNotFound, Error = $"Shared data source not found ({dataSource})." };
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns at the first failure: shared data source
        /// lookup, connection properties, provider name, connect-string validity for JSON and XML,
        /// provider factory lookup, connection creation, then open and probe. Exceptions from
        /// creating the connection become ConnectionStringError and those from opening or probing
        /// become OpenError.
        /// </summary>
        public static TestResult TestConnection(DataSourceContext config, DataSourceConnection options)
        {
            var dataSource = options.DataSource;
            var dataSourceReference = dataSource.DataSourceReference;
            // A non-empty reference replaces the inline data source entirely, so the connection
            // properties then come from the loaded shared definition rather than from options.
            if (!string.IsNullOrEmpty(dataSourceReference))
            {
                using var stream = config.resourceAdapter.GetResource(new ResourceInfo(dataSourceReference, ResourceType.SharedDataSource));
                dataSource = DataSourceTools.LoadSharedDataSource(stream);
                if (dataSource == null)
                    return TestResult.SharedDataSourceNotFound(dataSourceReference);
            }
            ConnectionProperties connectionProperties = dataSource.ConnectionProperties;
            if (connectionProperties == null)
                return TestResult.ConnectionPropertiesNotSpecified();
            if (string.IsNullOrEmpty(connectionProperties.DataProvider))
                return TestResult.InvalidDataProvider(connectionProperties.DataProvider ?? string.Empty);
            // The upper-cased name drives the JSON/XML check and the probe switch below, so a
            // provider given as "json" is handled the same as "JSON".
            var dataProvider = connectionProperties.DataProvider.ToUpperInvariant();
            if (dataProvider == "JSON" || dataProvider == "XML")
            {
                // Only JSON and XML connect strings get this expression validity check before a
                // connection is attempted.
                if (!connectionProperties.ConnectString.IsValid())
                    return TestResult.InvalidExpressionInConnectionString();
            }

            var providersFactory = config.dataProvidersFactory;
            // The factory is tried with the upper-cased name first and then with the name as
            // given, so either spelling registered with the factory is accepted.
            if (providersFactory.GetFactory(dataProvider) == null
                && providersFactory.GetFactory(connectionProperties.DataProvider) == null)
                return TestResult.InvalidDataProvider(connectionProperties.DataProvider);
            // Connect-string expressions are compiled and evaluated against the request's report
            // parameters; when options.Parameters is null, CreateContext receives null.
            Func<ExpressionInfo, object> evaluateExpression =
                e => Eval.Compile(e).Invoke(Eval.CreateContext(options.Parameters == null ? null : new ParametersContext(options.Parameters))).ToObject();
            DbConnection connection;
            try
            {
                // A locator supplied in config takes precedence and ignores args; otherwise
                // args.Name is loaded as a Data resource, and an empty name gives null.
                object LocateDataSource(LocateDataSourceArgs args)
                {
                    if (config.locateDataSource != null)
                        return config.locateDataSource();

                    if (!string.IsNullOrEmpty(args.Name))
                    {
                        return config.resourceAdapter?.GetResource(new ResourceInfo(args.Name, ResourceType.Data));
                    }
                    return null;
                }

                // LoginPasswordCredentials.Empty is passed, so no separately entered login or
                // password takes part in the test.
                connection = providersFactory.CreateConnection(connectionProperties, evaluateExpression, LoginPasswordCredentials.Empty, new ResourceLocatorAdapter(config.resourceAdapter!), LocateDataSource);
            }
            catch (Exception exc)
            {
                return TestResult.ConnectionStringError(exc.Message);
            }
            try
            {
                // The finally block closes the connection even when Open or a probe throws.
                connection.Open();
                switch (dataProvider)
                {
                    case "SQL":
                        // SQL lists names from the "databases" schema collection's database_name
                        // column and OLEDB from the "catalogs" collection's CATALOG_NAME column; a
                        // failing schema lookup still passes the test because GetSchemaData
                        // returns an empty array.
                        return TestResult.Ok(GetSchemaData(connection, "databases", "database_name"));
                    case "OLEDB":
                        return TestResult.Ok(GetSchemaData(connection, "catalogs", "CATALOG_NAME"));
                    case "CSV":
                    case "JSON":
                    case "XML":
                        // Text providers are proven by reading: JSON runs "$" and XML runs "/",
                        // both with SingleRow, while CSV runs an empty command text with Default
                        // behavior.
                        var query = GetRootSelector(dataProvider);
                        var behavior = GetCommandBehavior(dataProvider);
                        ExecuteTestCommand(connection, config, query, behavior);
                        break;
                    // Any other provider passes as soon as Open succeeds.
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                return TestResult.OpenError(exc.Message);
            }
            finally
            {
                connection.Close();
            }
            return TestResult.Ok();
        }

        /// <summary>
        /// Expects an upper-cased provider name and returns the selector for the whole document;
        /// any other name, including null or whitespace, gives an empty string.
        /// </summary>
        internal static string GetRootSelector(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
            {
                return string.Empty;
            }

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
        /// JSON and XML ask for SingleRow because one row is enough to show the data is readable;
        /// every other name gets Default.
        /// </summary>
        internal static CommandBehavior GetCommandBehavior(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource))
            {
                return CommandBehavior.Default;
            }

            switch (dataSource)
            {
                case "JSON":
                case "XML":
                    return CommandBehavior.SingleRow;
                default:
                    return CommandBehavior.Default;
            }
        }

        /// <summary>
        /// Executes the command, leaving CommandText unset when command is null, and reads at most
        /// one row; the data is discarded and only an exception matters. The command and reader are
        /// disposed before returning.
        /// </summary>
        private static void ExecuteTestCommand(DbConnection connection, DataSourceContext config, string command = null, CommandBehavior behavior = CommandBehavior.Default)
        {
            using DbCommand cmd = connection.CreateCommand();
            if (command != null)
            {
                cmd.CommandText = command;
            }
            using DbDataReader reader = cmd.ExecuteReader(behavior);
            reader.Read();
        }

        /// <summary>
        /// Reads one column from a named schema collection and keeps only non-null string values,
        /// skipping DBNull and non-string entries. Returns null if GetSchema gives null, and an
        /// empty array if anything throws, such as a collection the provider does not support.
        /// </summary>
        private static string[] GetSchemaData(DbConnection connection, string schemaTable, string columnName)
        {
            try
            {
                var data = connection.GetSchema(schemaTable);
                string[] databases = null;
                if (data != null)
                {
                    databases = data.Rows.OfType<DataRow>().Select(row => row[columnName])
                        .Where(val => val != null && !(val is DBNull)).OfType<string>().ToArray();
                }

                return databases;
            }
            catch
            {
                return Array.Empty<string>();
            }
        }
    }
}

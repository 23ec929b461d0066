/*
 * Runs report queries against data providers. Each entry point evaluates expressions in the
 * command text and connection string, asks the provider factory for a command with login and
 * password credentials, opens its connection and reads from it. ExecuteQuery collects a capped
 * preview table, GetReader hands an open reader to the caller, and GetQuerySchema describes result
 * columns. One recursive helper describes columns, turning IDataReader fields into nested columns,
 * and execution failures are wrapped in DataSourceException with ExecuteQueryError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Extension;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataExceptions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.AR.Data;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering;
using System.Text.Json;
using GrapeCity.ActiveReports.Data;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using MSDataExt = System.Data.Common;
using DataColumn = GrapeCity.ActiveReports.Extensibility.Data.DataColumn;
using DataRow = GrapeCity.ActiveReports.Extensibility.Data.DataRow;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;

namespace GrapeCity.ActiveReports.Internal
{
    internal partial class DataSourceExecutor
    {
        private readonly IDataProvidersFactory _factory;
        private readonly ResourceLocator _resourceLocator;
        private readonly IExpressionEvaluatorService _evaluatorService;

        /// <summary>
        /// Chains to the internal constructor, then keeps the optional resource locator, which is
        /// passed to every command the factory creates.
        /// </summary>
        public DataSourceExecutor(IDataProvidersFactory dataProviders, IExpressionEvaluatorService evaluatorService, ResourceLocator resourceLocator = null)
            : this(dataProviders, evaluatorService)
        {
            _resourceLocator = resourceLocator;
        }

        internal DataSourceExecutor(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService)
        {
            _factory = factory;
            // A null evaluator is replaced by a default from ReportEval.MakeEvaluator.
            _evaluatorService = evaluatorService ?? ReportEval.MakeEvaluator(null);
        }

        /// <summary>
        /// Copies the data source's command text, connection string and provider name into a Query
        /// and ConnectionProperties, then builds the command through the overload below.
        /// </summary>
        public IDbCommand CreateCommand(DbDataSource dataSource, Tuple<string, string> credentials)
        {
            Query query = new Query { CommandText = dataSource.CommandText };
            ConnectionProperties connectionProperties = new ConnectionProperties { ConnectString = dataSource.ConnectionString, DataProvider = dataSource.ProviderName };
            return CreateCommand(connectionProperties, query, credentials);
        }

        public IDbCommand CreateCommand(ConnectionProperties connectionProperties, Query query, Tuple<string, string> credentials)
        {
            Query evaluatedQuery = EvaluateQuery(query);
            ConnectionProperties evaluatedConnectionProperties = EvaluateConnectionProperties(connectionProperties);

            // Item1 is the login and Item2 the password; a null tuple yields credentials with both
            // null.
            LoginPasswordCredentials loginPasswordCredentials = new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2);

            return _factory.CreateCommand(evaluatedConnectionProperties, evaluatedQuery, x => _evaluatorService.Evaluate(x), resourceLocator: _resourceLocator, credentials: loginPasswordCredentials);
        }

        /// <summary>
        /// Returns an open reader that owns its connection, so the caller must close the reader to
        /// release the connection; an exception from Open is not caught and reaches the caller
        /// unwrapped.
        /// </summary>
        public IDataReader GetReader(ConnectionProperties connectionProperties, Query query, Tuple<string, string> credentials)
        {
            var command = CreateCommand(connectionProperties, query, credentials);
            {
                command.Connection.Open();

                try
                {
                    // SingleResult asks the provider for the first result set only.
                    // CloseConnection closes the connection when the caller closes the reader.
                    return command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection);
                }
                catch (Exception ex)
                {
                    // On failure no reader holds the command, so its connection is closed and the
                    // command disposed before the error is rethrown as ExecuteQueryError with the
                    // original inside.
                    command.Connection?.Close();
                    command.Dispose();
                    throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
                }
            }
        }

        /// <summary>
        /// Builds a preview table of at most previewLimit rows; commandBehavior goes straight to
        /// ExecuteReader, and wrapException chooses whether errors are wrapped.
        /// </summary>
        public DataTable ExecuteQuery(ConnectionProperties connectionProperties, Query query,
            Tuple<string, string> credentials, CommandBehavior commandBehavior, int previewLimit, bool wrapException = true)
        {
            Query evaluatedQuery = EvaluateQuery(query);
            ConnectionProperties evaluatedConnectionProperties = EvaluateConnectionProperties(connectionProperties);
            var cmd = _factory.CreateCommand(evaluatedConnectionProperties, evaluatedQuery, x => _evaluatorService.Evaluate(x), resourceLocator: _resourceLocator, credentials: new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2));
            cmd.Connection.Open();

            try
            {
                var previewColumns = new List<DataColumn>();
                var previewRows = new List<DataRow>();

                using (var reader = cmd.ExecuteReader(commandBehavior))
                {
                    // Read runs before the limit checks, so a limit of zero or less still advances
                    // the reader once but keeps no rows; with previewLimit 2 over five rows, two
                    // rows are kept and the third iteration calls Read before i < 2 fails.
                    for (var i = 0; reader.Read() && previewLimit > 0 && i < previewLimit; i++)
                    {
                        var row = new List<object>();

                        for (var j = 0; j < reader.FieldCount; j++)
                        {
                            // Columns are recorded only while reading the first row, so the list
                            // is built once.
                            if (previewRows.Count == 0)
                            {
                                var columnName = reader.GetName(j);
                                // A provider may report no field type, in which case object is
                                // used; the type is stored by its full name, such as
                                // "System.Int32".
                                var columnDataType = reader.GetFieldType(j) ?? typeof(object);
                                previewColumns.Add(new DataColumn(columnName, columnDataType.ToString()));
                            }
                            row.Add(reader.GetValue(j));
                        }

                        previewRows.Add(new DataRow(row.ToArray()));
                    }

                    // When no row was kept, columns come from the reader's schema instead, so an
                    // empty result still yields its column list.
                    if (previewColumns.Count == 0)
                        previewColumns.AddRange(
                            GetColumnsFromSingleResultReader(
                                    reader).Select(x => new DataColumn(x.Name, x.DataType.ToString())));
                }

                return new DataTable(previewColumns, previewRows);
            }
            catch (Exception ex)
            {
                // With wrapException false the original exception propagates unchanged through the
                // bare throw.
                if (wrapException)
                {
                    throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
                }
                throw;
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Describes the result columns; the OLE DB check uses the provider name before evaluation,
        /// compared exactly with "OLEDB".
        /// </summary>
        public QuerySchema GetQuerySchema(ConnectionProperties connectionProperties, Query query, Tuple<string, string> credentials)
        {
            ConnectionProperties evaluatedConnectionProperties = EvaluateConnectionProperties(connectionProperties);
            Query evaluatedQuery = EvaluateQuery(query);

            var cmd = _factory.CreateCommand(evaluatedConnectionProperties, evaluatedQuery, x => _evaluatorService.Evaluate(x), resourceLocator: _resourceLocator, credentials: new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2));
            cmd.Connection.Open();

            try
            {
                return GetSchema(cmd, connectionProperties.DataProvider == OleDbProvider);
            }
            // rethrow user exceptions
            catch (TypeInitializationException) { throw; } // may be thrown by static constructor of third parties ADO.NET provider
            catch (System.IO.FileLoadException) { throw; } // ODP .NET
            catch (Exception ex)
            {
                // Every other failure becomes ExecuteQueryError; the two types above escape
                // unwrapped, and finally still closes the connection.
                throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
            }
            finally
            {
                cmd.Connection.Close();
            }
        }

        /// <summary>
        /// Returns a copy whose command text is the evaluated form of the original; command type,
        /// data source name and timeout carry over unchanged.
        /// </summary>
        internal Query EvaluateQuery(Query sourceQuery)
        {
            if (_evaluatorService == null)
                return sourceQuery;

            var query = new Query
            {
                CommandText = _evaluatorService.Evaluate(sourceQuery.CommandText).ToString(),
                CommandType = sourceQuery.CommandType,
                DataSourceName = sourceQuery.DataSourceName,
                Timeout = sourceQuery.Timeout
            };

            return query;
        }

        /// <summary>
        /// Only the connect string is evaluated; integrated security, connect string type, provider
        /// and prompt are copied as they are.
        /// </summary>
        internal ConnectionProperties EvaluateConnectionProperties(ConnectionProperties sourceConnectionProperties)
        {
            if (_evaluatorService == null)
                return sourceConnectionProperties;

            var connectionProperties = new ConnectionProperties
            {
                ConnectString = _evaluatorService.Evaluate(sourceConnectionProperties.ConnectString).ToString(),
                IntegratedSecurity = sourceConnectionProperties.IntegratedSecurity,
                ConnectStringType = sourceConnectionProperties.ConnectStringType,
                DataProvider = sourceConnectionProperties.DataProvider,
                Prompt = sourceConnectionProperties.Prompt,
            };

            return connectionProperties;
        }

        public static QuerySchema GetSchema(IDbCommand cmd, bool isOleDb)
        {
            // OLE DB commands that have parameters run with SingleResult; every other command asks
            // for SchemaOnly.
            var behavior = isOleDb && cmd.Parameters.Count > 0 ? CommandBehavior.SingleResult : CommandBehavior.SchemaOnly;

            using (var reader = cmd.ExecuteReader(behavior))
            {
                return new SingleResultSchema(GetColumnsFromSingleResultReader(reader));
            }
        }

        /// <summary>
        /// Builds one ColumnSchema per field in field order; fields Id (Int32) and Orders
        /// (IDataReader) give a SimpleColumn for Id and a NestedColumn for Orders describing the
        /// nested reader.
        /// </summary>
        private static ColumnSchema[] GetColumnsFromSingleResultReader(IDataReader reader)
        {
            var needsRead = true;
            var columns = new ColumnSchema[reader.FieldCount];

            for (var i = 0; i < reader.FieldCount; i++)
            {
                var fieldType = reader.GetFieldType(i);
                var fieldName = reader.GetName(i);

                if (fieldType == typeof(IDataReader))
                {
                    // The reader is advanced at most once per call and that row is shared by all
                    // nested fields, since GetData reads from the current row.
                    if (needsRead)
                    {
                        reader.Read();
                        needsRead = false;
                    }

                    var nestedReader = reader.GetData(i);
                    columns[i] = new NestedColumn(fieldName, fieldType, GetColumnsFromSingleResultReader(nestedReader));
                }
                else
                {
                    columns[i] = new SimpleColumn(fieldName, fieldType);
                }
            }

            return columns;
        }

        /// <summary>
        /// Compared with DataProvider in GetQuerySchema to choose the OLE DB command behavior.
        /// </summary>
        internal static string OleDbProvider = "OLEDB";
    }
}

/*
 * Turns connection settings and a query into provider commands through the injected factory, after
 * passing the command text and connect string through the expression evaluator. CreateCommand,
 * GetReader, ExecuteQuery and GetQuerySchema each evaluate the query and connection first, get a
 * command from the factory and open its connection. They then return that command, a reader, a
 * DataTable of copied rows, or a field schema. Schema building recurses into columns typed as
 * IDataReader to produce nested field lists. Stored procedure parameters are found by invoking a
 * static DeriveParameters method, located by reflection on the provider's command builder.
 */
namespace GrapeCity.ActiveReports.Internal {
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.AR.Data;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Data;
	using GrapeCity.ActiveReports.Extensibility.Data;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering;
	using GrapeCity.BI.Data.DataProviders;
	using GrapeCity.Enterprise.Data.Expressions;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Data.Common;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using DataColumn = GrapeCity.ActiveReports.Extensibility.Data.DataColumn;
	using IDataProvidersFactory = GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory;
	using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
	using DataRow = GrapeCity.ActiveReports.Extensibility.Data.DataRow;
	using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;

	internal class QueryExecutor {

		/// <summary>
		/// Holds the field array built by GetColumnsFromSingleResultReader and exposes it
		/// read-only; GetSchema returns this.
		/// </summary>
		protected sealed class SchemaResult : IFieldCollectionProvider {
			public ReadOnlyCollection<IFieldInfo> Fields { get; private set; }

			public SchemaResult(IFieldInfo[] fields) {
				Fields = new ReadOnlyCollection<IFieldInfo>(fields);
			}
		}

		protected class SimpleColumn : IFieldInfo {
			public string Name { get; private set; }
			public Type DataType { get; private set; }

			public SimpleColumn(string name, Type dataType) {
				Name = name;
				DataType = dataType;
			}
		}

		/// <summary>
		/// Describes a column whose values are readers; Fields lists the nested reader's columns,
		/// or is empty when the outer result had no row to read.
		/// </summary>
		protected sealed class NestedColumn : SimpleColumn {
			public NestedColumn(string name, Type dataType, IReadOnlyCollection<IFieldInfo> fields) : base(name, dataType) {
				Fields = fields;
			}

			public IReadOnlyCollection<IFieldInfo> Fields { get; }
		}

		/// <summary>
		/// GetQuerySchema compares a connection's DataProvider with this text by exact,
		/// case-sensitive equality to choose the schema read behavior.
		/// </summary>
		internal static string OleDbProvider = "OLEDB";
		private readonly IDataProvidersFactory _factory;
		private readonly GrapeCity.ActiveReports.ResourceLocator _resourceLocator;
		private readonly IExpressionEvaluatorService _evaluatorService;

		/// <summary>
		/// Chains to the internal constructor, so the evaluator fallback applies here too;
		/// resourceLocator may stay null and is handed to the factory as is.
		/// </summary>
		public QueryExecutor(IDataProvidersFactory factory, IExpressionEvaluatorService evaluator, GrapeCity.ActiveReports.ResourceLocator resourceLocator = null)
			: this(factory, evaluator) {
			_resourceLocator = resourceLocator;
		}

		internal QueryExecutor(IDataProvidersFactory factory, IExpressionEvaluatorService evaluator) {
			_factory = factory;
			_evaluatorService = evaluator ?? ReportEval.MakeEvaluator(null);
		}

		/// <summary>
		/// Null credentials map to LoginPasswordCredentials.Empty; otherwise Item1 and Item2 are
		/// passed to the constructor in that order.
		/// </summary>
		private static LoginPasswordCredentials Credentials(Tuple<string, string> credentials) =>
			credentials == null ? LoginPasswordCredentials.Empty : new LoginPasswordCredentials(credentials.Item1, credentials.Item2);

		/// <summary>
		/// Copies only the data source's command text, connection string and provider name; every
		/// other Query and ConnectionProperties setting keeps its default before the evaluating
		/// overload runs.
		/// </summary>
		public IDbCommand CreateCommand(DbDataSource dataSource, Tuple<string, string> credentials) {
			var query = new Query {
				CommandText = dataSource.CommandText
			};
			var cp = new ConnectionProperties {
				ConnectString = dataSource.ConnectionString,
				DataProvider = dataSource.ProviderName
			};
			return CreateCommand(cp, query, credentials);
		}

		public IDbCommand CreateCommand(ConnectionProperties connection, Query query, Tuple<string, string> credentials) {
			var evaluatedQuery = EvaluateQuery(query);
			var evaluatedConnector = EvaluateConnectionProperties(connection);
			// The lambda lets the factory evaluate further expressions with the same evaluator
			// service.
			return _factory.CreateCommand(evaluatedConnector, evaluatedQuery, ee => _evaluatorService.Evaluate(ee), null, _resourceLocator, Credentials(credentials), null);
		}

		public IDataReader GetReader(ConnectionProperties cn, Query query, Tuple<string, string> credentials) {
			// The command is disposed when this block exits; its connection is closed when the
			// caller closes the returned reader.
			using (var cmd = CreateCommand(cn, query, credentials)) {
				// The connection is opened before executing; if ExecuteReader throws, no reader
				// exists to close it, so the catch closes it and wraps the error as
				// ExecuteQueryError.
				cmd.Connection.Open();
				try {
					return cmd.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection);
				} catch (Exception e) {
					cmd.Connection.Close();
					throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, e);
				}
			}
		}

		/// <summary>
		/// Because reader.Read() runs before the maxRows test, a limit of 2 reads rows 1 and 2,
		/// then a third Read advances the reader and the loop stops without keeping that row. A
		/// maxRows of zero or less keeps no rows.
		/// </summary>
		public DataTable ExecuteQuery(ConnectionProperties connection, Query query, Tuple<string, string> credentials, CommandBehavior cmdBehavior, int maxRows, bool suppressErrors = true) {
			var evaluatedQuery = EvaluateQuery(query);
			var evaluatedConnector = EvaluateConnectionProperties(connection);
			var command = _factory.CreateCommand(evaluatedConnector, evaluatedQuery, ee => _evaluatorService.Evaluate(ee), null, _resourceLocator, Credentials(credentials), null);
			command.Connection.Open();
			try {
				var columns = new List<DataColumn>();
				var rows = new List<DataRow>();
				using (var reader = command.ExecuteReader(cmdBehavior)) {
					for (var count = 0; reader.Read() && (maxRows > 0 && count < maxRows); count++) {
						var row = new List<object>();
						for (var i = 0; i < reader.FieldCount; i++) {
							// Columns are recorded only while no row has been stored yet, during
							// the first row; the type is kept as its Type.ToString() text, for
							// example "System.Int32".
							if (rows.Count == 0) {
								//populate the columns only in first iteration
								var fieldName = reader.GetName(i);
								var dataType = reader.GetFieldType(i) ?? typeof(object);
								columns.Add(new DataColumn(fieldName, dataType.ToString()));
							}
							row.Add(reader.GetValue(i));
						}
						rows.Add(new DataRow(row.ToArray()));
					}
					// When no row was kept, because the result was empty or maxRows was zero or
					// less, the columns come from the reader's own schema instead.
					if (columns.Count == 0) {
						columns.AddRange(GetColumnsFromSingleResultReader(reader).Select(c => new DataColumn(c.Name, c.DataType.ToString())));
					}
				}
				return new DataTable(columns, rows);
			} catch (Exception e) {
				// With suppressErrors true the failure is wrapped as ExecuteQueryError; with false
				// the original exception is rethrown with its stack.
				if (suppressErrors) {
					throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, e);
				}
				throw;
			} finally {
				// Runs on success and on failure, so the connection opened above is closed in both
				// cases.
				command.Connection.Close();
			}
		}

		public IFieldCollectionProvider GetQuerySchema(ConnectionProperties connection, Query query, Tuple<string, string> credentials) {
			var evaluatedConnector = EvaluateConnectionProperties(connection);
			var evaluatedQuery = EvaluateQuery(query);
			var command = _factory.CreateCommand(evaluatedConnector, evaluatedQuery, ee => _evaluatorService.Evaluate(ee), null, _resourceLocator, Credentials(credentials), null);
			command.Connection.Open();
			try {
				return GetSchema(command, connection.DataProvider == OleDbProvider);
			} catch (TypeInitializationException) {
				throw;
			} catch (FileLoadException) {
				throw;
			} catch (Exception e) {
				throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, e);
			} finally {
				command.Connection.Close();
			}
		}
		
		/// <summary>
		/// The command text is passed through the expression evaluator, so an expression in the
		/// query becomes literal text; the other settings and the query parameters are copied
		/// unchanged.
		/// </summary>
		internal Query EvaluateQuery(Query queryInfo) {
			// With no evaluator, the caller's own Query object is returned rather than a copy.
			if (_evaluatorService == null) return queryInfo;
			var result = new Query {
				CommandText = _evaluatorService.Evaluate(queryInfo.CommandText).ToString(),
				CommandType = queryInfo.CommandType,
				DataSourceName = queryInfo.DataSourceName,
				Timeout = queryInfo.Timeout
			};
			foreach (var p in queryInfo.QueryParameters) result.QueryParameters.Add(p);
			return result;
		}

		/// <summary>
		/// Only ConnectString goes through the evaluator; the result is a new object, so the
		/// caller's properties stay untouched.
		/// </summary>
		internal ConnectionProperties EvaluateConnectionProperties(ConnectionProperties connector) {
			if (_evaluatorService == null) return connector;
			return new ConnectionProperties {
				ConnectString = _evaluatorService.Evaluate(connector.ConnectString).ToString(),
				IntegratedSecurity = connector.IntegratedSecurity,
				ConnectStringType = connector.ConnectStringType,
				DataProvider = connector.DataProvider,
				Prompt = connector.Prompt
			};
		}

		/// <summary>
		/// An OLEDB command with two parameters reads with SingleResult; the same command with no
		/// parameters, or any command from another provider, reads with SingleRow, which is enough
		/// to get column names and types.
		/// </summary>
		public static IFieldCollectionProvider GetSchema(IDbCommand command, bool evaluateParameters) {
			var behavior = evaluateParameters && command.Parameters.Count > 0
				? CommandBehavior.SingleResult
				: CommandBehavior.SingleRow;
			using (var reader = command.ExecuteReader(behavior)) {
				return new SchemaResult(GetColumnsFromSingleResultReader(reader));
			}
		}

		/// <summary>
		/// Opens its own connection from connectionInfo as given, without evaluation, and disposes
		/// the command and the connection before returning.
		/// </summary>
		public IEnumerable<DbParameter> GetStoredProcedureParameters(ConnectionProperties connectionInfo, string commandText, Tuple<string, string> credentials, int? commandTimeout) {
			using (var connection = _factory.CreateConnection(connectionInfo, Credentials(credentials), _resourceLocator, (Action<GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs>)null)) {
				connection.Open();
				using (var cmd = connection.CreateCommand()) {
					cmd.CommandText = commandText;
					cmd.CommandType = CommandType.StoredProcedure;
					if (commandTimeout.HasValue)
						cmd.CommandTimeout = commandTimeout.Value;
					var factory = _factory.GetFactory(connectionInfo.DataProvider);
					var cb = factory.CreateCommandBuilder();
					// If the provider has no command builder, or the builder has no public static
					// DeriveParameters, an empty sequence is returned.
					if (cb != null) {
						var method = cb.GetType().GetMethod("DeriveParameters", BindingFlags.Public | BindingFlags.Static);
						if (method != null) {
							try {
								method.Invoke(null, new[] { cmd });
							} catch (TargetInvocationException ex) {
								// Unwraps the reflection wrapper so callers see the provider's own
								// exception.
								throw ex.InnerException ?? ex;
							}

							// Drops parameters with a null name or whose name contains
							// "RETURN_VALUE" (case-sensitive); ToList materializes the result
							// before the command and connection are disposed.
							return cmd.Parameters.OfType<DbParameter>().Where(p => p.ParameterName != null && p.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0).ToList();
						}
					}
				}
			}
			return Enumerable.Empty<DbParameter>();
		}

		/// <summary>
		/// Builds one field per column, in column order. For columns Id (int) and Orders
		/// (IDataReader), the result is a SimpleColumn Id and a NestedColumn Orders whose fields
		/// come from a recursive call on reader.GetData for that column.
		/// </summary>
		private static IFieldInfo[] GetColumnsFromSingleResultReader(IDataReader reader) {
			var storedProcNameNotFound = true;
			var hasRow = false;
			var fields = new IFieldInfo[reader.FieldCount];
			for (var i = 0; i < reader.FieldCount; ++i) {
				var type = reader.GetFieldType(i);
				var fieldName = reader.GetName(i);
				if (type == typeof(IDataReader)) {
					// The reader is advanced once, at the first nested column only, so GetData has
					// a current row to read from; later nested columns reuse that row.
					// An empty result has no row, so no nested reader is read.
					if (storedProcNameNotFound) {
						hasRow = reader.Read();
						storedProcNameNotFound = false;
					}
					fields[i] = new NestedColumn(fieldName, type, hasRow ? GetColumnsFromSingleResultReader(reader.GetData(i)) : new IFieldInfo[0]);
				} else {
					fields[i] = new SimpleColumn(fieldName, type);
				}
			}
			return fields;
		}
	}
}

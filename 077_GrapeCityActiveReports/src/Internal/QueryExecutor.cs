/*
 * Runs report data-set queries against database providers and turns the results into tables, field
 * schemas or stored-procedure parameter lists. Each query entry point first passes the command
 * text and connection string through the expression evaluator, so a stored expression becomes a
 * plain string. It then asks the provider factory for a command bound to the login credentials.
 * That command opens its own connection, which is closed on exit or error, except in GetReader,
 * where closing passes to the returned reader. Schema building walks the reader's columns and
 * recurses into columns whose type is a nested reader.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.IO;
using GrapeCity.ActiveReports.AR.Data;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using DataColumn = GrapeCity.ActiveReports.Extensibility.Data.DataColumn;
using DataRow = GrapeCity.ActiveReports.Extensibility.Data.DataRow;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;

namespace GrapeCity.ActiveReports.Internal
{
	internal class QueryExecutor
	{
		/// <summary>
		/// ADO.NET driver for the OleDB provider
		/// </summary>
		internal static string OleDbProvider = "OLEDB";

		/// <summary>
		/// Supplies connections, commands and provider factories for every query path here.
		/// </summary>
		private readonly IDataProvidersFactory _factory;
		private readonly ResourceLocator _resourceLocator;
		/// <summary>
		/// Never null after construction, because the internal constructor falls back to a default
		/// evaluator.
		/// </summary>
		private readonly IExpressionEvaluatorService _evaluatorService;

		/// <summary>
		/// Chains to the internal constructor for the factory and evaluator, then adds the resource
		/// locator, which otherwise stays null.
		/// </summary>
		public QueryExecutor(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService,
			ResourceLocator resourceLocator = null)
			: this(factory, evaluatorService)
		{
			_resourceLocator = resourceLocator;
		}

		internal QueryExecutor(IDataProvidersFactory factory, IExpressionEvaluatorService evaluatorService)
		{
			_factory = factory;
			_evaluatorService = evaluatorService ?? ReportEval.MakeEvaluator(null);
		}

		/// <summary>
		/// Creates a command object based on a data source.
		/// </summary>
		public IDbCommand CreateCommand(DbDataSource dataSource, Tuple<string, string> credentials)
		{
			var query = new Query
			{
				CommandText = dataSource.CommandText
			};
			var connectionProperties = new ConnectionProperties
			{
				ConnectString = dataSource.ConnectionString,
				DataProvider = dataSource.ProviderName,
			};
			// Goes through the overload below so the data source's text is expression-evaluated
			// like any other query.
			return CreateCommand(connectionProperties, query, credentials);
		}

		/// <summary>
		/// Creates a command object based on a data source.
		/// </summary>
		public IDbCommand CreateCommand(ConnectionProperties connectionProperties, Query query, Tuple<string, string> credentials)
		{
			var evaluatedQuery = EvaluateQuery(query);
			var evaluatedConnectionProperties = EvaluateConnectionProperties(connectionProperties);

			// The lambda lets the factory evaluate further expressions, such as parameter values,
			// with the same evaluator; missing credentials become null login and password.
			return _factory.CreateCommand(
				evaluatedConnectionProperties,
				evaluatedQuery,
				exprInfo => _evaluatorService.Evaluate(exprInfo),
				null,
				_resourceLocator,
				new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2)
			);
		}

		/// <summary>
		/// Returns a data reader for a dataset defined by a server, query and credentials.
		/// </summary>
		public IDataReader GetReader(
			ConnectionProperties connectionProperties,
			Query query,
			Tuple<string, string> credentials)
		{
			// Disposing the command does not dispose the returned reader; the connection is closed
			// when the caller closes the reader.
			using (var command = CreateCommand(connectionProperties, query, credentials))
			{
				// The connection must be open before ExecuteReader. With CloseConnection, the
				// reader then owns it.
				command.Connection.Open();
				try
				{
					return command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.CloseConnection);
				}
				catch (Exception ex)
				{
					// No reader exists on failure to close the connection, so it is closed here
					// before the error is wrapped.
					command.Connection.Close();
					throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
				}
			}
		}

		/// <summary>
		/// Executes a query based on a data source.
		/// </summary>
		public DataTable ExecuteQuery(
			ConnectionProperties connectionProperties,
			Query query,
			Tuple<string, string> credentials,
			CommandBehavior behavior,
			int rowLimit,
			bool bThrow = true)
		{
			var evaluatedQuery = EvaluateQuery(query);
			var evaluatedConnectionProperties = EvaluateConnectionProperties(connectionProperties);

			var command = _factory.CreateCommand(
				evaluatedConnectionProperties,
				evaluatedQuery,
				exprInfo => _evaluatorService.Evaluate(exprInfo),
				null,
				_resourceLocator,
				new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2)
			);

			command.Connection.Open();
			try
			{
				var columns = new List<DataColumn>();
				var rows = new List<DataRow>();
				using (var reader = command.ExecuteReader(behavior))
				{
					var rowCount = 0;
					// Read() runs before the limit test, so the row after the limit is fetched but
					// dropped. For example, with rowLimit 2 and five rows, the third Read
					// succeeds, the test fails and two rows are kept. A rowLimit of zero or less
					// keeps no rows.
					while (reader.Read() && (rowLimit > 0 && rowCount < rowLimit))
					{
						var rowValues = new List<object>();
						for (var colIndex = 0; colIndex < reader.FieldCount; colIndex++)
						{
							// Columns are named and typed only while the first row is read; later
							// rows just add values in the same column order.
							if (rows.Count == 0)
							{
								var name = reader.GetName(colIndex);
								// A provider may report no field type; object is used then.
								var type = reader.GetFieldType(colIndex) ?? typeof(object);
								columns.Add(new DataColumn(name, type.ToString()));
							}

							rowValues.Add(reader.GetValue(colIndex));
						}

						rows.Add(new DataRow(rowValues.ToArray()));
						rowCount++;
					}
					// With no rows kept, columns still come from the reader's own field metadata,
					// so an empty result keeps its shape.
					if (columns.Count == 0)
					{
						columns.AddRange(GetColumnsFromSingleResultReader(reader).Select(column => new DataColumn(column.Name, column.DataType.ToString())));
					}
				}
				return new DataTable(columns, rows);
			}
			catch (Exception ex)
			{
				// With bThrow the error is wrapped in DataSourceException; otherwise the
				// provider's exception propagates unchanged. The finally block closes the
				// connection in both cases.
				if (bThrow)
				{
					throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
				}
				else
				{
					throw;
				}
			}
			finally
			{
				command.Connection.Close();
			}
		}

		/// <summary>
		/// Returns schema information for a query based on a data source.
		/// </summary>
		/// <param name="connectionProperties">Connection properties.</param>
		/// <param name="query">Query.</param>
		/// <param name="credentials">Security credentials</param>
		/// <returns>Schema information.</returns>
		public QuerySchema GetQuerySchema(
			ConnectionProperties connectionProperties,
			Query query,
			Tuple<string, string> credentials)
		{
			var evaluatedConnectionProperties = EvaluateConnectionProperties(connectionProperties);
			var evaluatedQuery = EvaluateQuery(query);

			DbCommand command = _factory.CreateCommand(
				evaluatedConnectionProperties,
				evaluatedQuery,
				exprInfo => _evaluatorService.Evaluate(exprInfo),
				null,
				_resourceLocator,
				new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2)
			);
			command.Connection.Open();

			try
			{
				// The raw DataProvider name is compared to the OLE DB constant to choose the read
				// behavior in GetSchema.
				return GetSchema(command, connectionProperties.DataProvider == OleDbProvider);
			}
			// needed for ODBCDataReader.GetProviderSpecificValues method on .NET 4.0 and higher
			catch (TypeInitializationException)
			{
				// These two exception types propagate unwrapped; every other failure becomes a
				// DataSourceException.
				throw;
			}
			// needed for microsoft.jet.oledb.4.0 with 32 bit .NET framework 2.0
			catch (FileLoadException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
			}
			finally
			{
				command.Connection.Close();
			}
		}

		internal Query EvaluateQuery(Query query)
		{
			if (_evaluatorService == null)
			{
				return query;
			}

			return new Query
			{
				CommandText = _evaluatorService.Evaluate(query.CommandText).ToString(),
				CommandType = query.CommandType,
				DataSourceName = query.DataSourceName,
				Timeout = query.Timeout
			};
		}

		internal ConnectionProperties EvaluateConnectionProperties(ConnectionProperties connectionProperties)
		{
			if (_evaluatorService == null)
			{
				return connectionProperties;
			}

			return new ConnectionProperties
			{
				ConnectString = _evaluatorService.Evaluate(connectionProperties.ConnectString).ToString(),
				IntegratedSecurity = connectionProperties.IntegratedSecurity,
				ConnectStringType = connectionProperties.ConnectStringType,
				DataProvider = connectionProperties.DataProvider,
				Prompt = connectionProperties.Prompt,
			};
		}

		/// <summary>
		/// Returns schema information for the command.
		/// </summary>
		public static QuerySchema GetSchema(IDbCommand command, bool isOleDb)
		{
			// An OLE DB command with parameters reads with SingleResult; every other command asks
			// for SingleRow, since only the field metadata and at most the first row are used.
			var behavior = isOleDb && command.Parameters.Count > 0
				? CommandBehavior.SingleResult
				: CommandBehavior.SingleRow;

			using (IDataReader reader = command.ExecuteReader(behavior))
			{
				// Disposing the reader at the end of this block releases it before the caller
				// closes the connection.
				return new ReaderSchema(GetColumnsFromSingleResultReader(reader));
			}
		}

		/// <summary>
		/// For a given stored procedure, returns a collection of DbParameters
		/// </summary>
		public IEnumerable<DbParameter> GetStoredProcedureParameters(ConnectionProperties connectionProperties,
						string procedure,
						Tuple<string, string> credentials,
						int? timeout)
		{
			// Unlike the query paths, the connection properties are used without expression
			// evaluation.
			using (var connection = _factory.CreateConnection(connectionProperties, null,
				new LoginPasswordCredentials(credentials?.Item1, credentials?.Item2), _resourceLocator))
			{
				connection.Open();

				using (DbCommand command = connection.CreateCommand())
				{
					command.CommandText = procedure;
					command.CommandType = CommandType.StoredProcedure;

					if (timeout.HasValue)
					{
						command.CommandTimeout = timeout.Value;
					}

					// DeriveParameters is looked up by reflection as a public static method on the
					// provider's command builder type. When the builder or method is missing, the
					// method falls through to an empty result.
					var commandBuilder = _factory.GetFactory(connectionProperties.DataProvider).CreateCommandBuilder();

					if (commandBuilder != null)
					{
						var method = commandBuilder.GetType().GetMethod("DeriveParameters", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
						if (method != null)
						{
							try
							{
								// DeriveParameters fills command.Parameters from the procedure's
								// definition on the server, which is why the connection is opened
								// first.
								method.Invoke(null, new[] { command });
							}
							catch (System.Reflection.TargetInvocationException e)
							{
								// Reflection wraps the provider's error, so the inner exception is
								// rethrown to surface the real cause.
								throw e.InnerException ?? e;
							}
							// The result is materialized with ToList before the command and
							// connection are disposed. Unnamed parameters and names containing
							// RETURN_VALUE are dropped, so only the procedure's inputs and outputs
							// remain.
							return command.Parameters
								.OfType<DbParameter>()
								.Where(l => l.ParameterName != null && l.ParameterName.IndexOf("RETURN_VALUE", StringComparison.Ordinal) < 0)
								.ToList();
						}
					}
				}
			}

			return Enumerable.Empty<DbParameter>();
		}
		/// <summary>
		/// Exposes the field list as read-only, wrapping the array passed in.
		/// </summary>
		protected sealed class ReaderSchema : QuerySchema
		{
			public ReadOnlyCollection<IFieldSchema> Fields { get; private set; }

			public ReaderSchema(IFieldSchema[] fields)
			{
				Fields = new ReadOnlyCollection<IFieldSchema>(fields);
			}
		}

		protected class FieldSchema : IFieldSchema
		{
			public string Name { get; private set; }
			public Type DataType { get; private set; }

			public FieldSchema(string name, Type dataType)
			{
				Name = name;
				DataType = dataType;
			}
		}

		/// <summary>
		/// Describes a column that holds a nested reader and carries that reader's own field
		/// schemas.
		/// </summary>
		protected sealed class NestedFieldSchema : FieldSchema
		{
			public NestedFieldSchema(string name, Type dataType, IReadOnlyCollection<IFieldSchema> fieldSchema) : base(name, dataType)
			{
				Fields = fieldSchema;
			}

			public IReadOnlyCollection<IFieldSchema> Fields { get; }
		}

		/// <summary>
		/// Builds one schema entry per column, recursing into nested-reader columns through
		/// GetData.
		/// </summary>
		private static IFieldSchema[] GetColumnsFromSingleResultReader(IDataReader reader)
		{
			var recordRead = true;
			var fields = new IFieldSchema[reader.FieldCount];
			for (var i = 0; i < reader.FieldCount; i++)
			{
				var dataType = reader.GetFieldType(i);
				var name = reader.GetName(i);
				// processing only nested datasets
				if (dataType == typeof(IDataReader))
				{
					// The outer reader is advanced at most once, at the first nested column,
					// because GetData needs a current row. For example, with columns Id, Orders
					// and Notes, where the last two are nested, Read runs at Orders and Notes
					// reuses the same row.
					if (recordRead)
					{
						reader.Read();
						recordRead = false;
					}
					var subReader = reader.GetData(i);
					fields[i] = new NestedFieldSchema(name, dataType, GetColumnsFromSingleResultReader(subReader));
				}
				else
				{
					fields[i] = new FieldSchema(name, dataType);
				}
			}
			return fields;
		}
	}
}

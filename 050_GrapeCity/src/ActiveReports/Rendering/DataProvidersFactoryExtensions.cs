/*
 * Builds ADO.NET connections and commands for report queries by looking up a provider factory and
 * an optional connection adapter under the data source's provider name. Each of the two paths runs
 * the same steps: the first evaluates connection strings, command text and parameter values
 * through a caller-supplied delegate, and the second uses only constant values and the raw
 * expressions. CreateCommand first builds its connection through the matching CreateConnection,
 * then binds the command, maps its type and merges parameters. Parameters go to
 * SetCommandParameters, which prefers an adapter's own parameter handling over generic DbParameter
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using DataParameter = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.DataParameter;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <exclude/>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class DataProvidersFactoryExtensions
	{
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DbCommand CreateCommand(this IDataProvidersFactory dbFactories,
			ConnectionProperties connectionProperties,
			Query query,
			Func<ExpressionInfo, object> evalFunc,
			DataParameter[] dataParams,
			ResourceLocator resourceLocator,
			LoginPasswordCredentials credentials, 
			Func<GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs, object> locateDataSource)
		{
			var dataProviderName = connectionProperties.DataProvider;
			// An unknown provider name makes CreateConnection throw DataProviderNotFound, so
			// command creation stops before the query is read.
			var connection = dbFactories.CreateConnection(connectionProperties, evalFunc, credentials, resourceLocator, locateDataSource);
			var dbConnectionAdapter = dbFactories.GetAdapter(dataProviderName);
			var cmd = connection.CreateCommand();
			// Some providers return commands already bound to their connection, so the connection
			// is assigned only when the command has none.
			if (cmd.Connection == null)
				cmd.Connection = connection;
			// The command text is an expression evaluated through the delegate, and a non-string
			// result makes the cast throw.
			cmd.CommandText = (string)evalFunc(query.CommandText);
			cmd.CommandTimeout = query.Timeout;
			cmd.CommandType = MapCommandType(query.CommandType);
			// When the query declares no parameters, queryParams is never applied, because of the
			// check before SetCommandParameters, so dataParams are ignored in that case.
			var queryParams = query.QueryParameters == null
				? dataParams
				: query.QueryParameters.Select(queryParameter =>
				{
					// Caller-supplied parameters override the query's own value expressions and
					// are matched by name ignoring case. For example, a data parameter
					// "CustomerId" replaces query parameter "customerid". A match is recognized by
					// a non-null Name, and anything else falls through to evaluating the query's
					// expression.
					var dataParameter = dataParams?.FirstOrDefault(p => string.Equals(p.Name, queryParameter.Name, StringComparison.OrdinalIgnoreCase)) ?? new DataParameter();
					if (dataParameter.Name != null)
						return dataParameter;

					var value = evalFunc(queryParameter.Value);
					// A VariantError result means evaluation failed, so the parameter is rejected
					// by name instead of sending an error value to the database.
					if (value is Enterprise.Data.Expressions.Evaluation.VariantError)
						throw DataProcessingException.InvalidDataParameter(queryParameter.Name);
					return new DataParameter(queryParameter.Name, value);
				}).ToArray();
			// Only queries with at least one declared parameter touch the command's parameter
			// collection.
			if (query.QueryParameters != null && query.QueryParameters.Any())
				SetCommandParameters(queryParams, cmd, dbConnectionAdapter);
			return cmd;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DbCommand CreateCommand(this IDataProvidersFactory dbFactories,
			ConnectionProperties connectionProperties,
			Query query,
			DataParameter[] dataParams,
			ResourceLocator resourceLocator,
			LoginPasswordCredentials credentials, 
			Action<GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs> locateDataSource)
		{
			var dataProviderName = connectionProperties.DataProvider;
			var connection = dbFactories.CreateConnection(connectionProperties, credentials, resourceLocator, locateDataSource);
			var dbConnectionAdapter = dbFactories.GetAdapter(dataProviderName);
			var cmd = connection.CreateCommand();
			if (cmd.Connection == null)
				cmd.Connection = connection;
			// No evaluation delegate exists here, so the command text comes from the expression's
			// string conversion directly.
			cmd.CommandText = (string)query.CommandText;
			cmd.CommandTimeout = query.Timeout;
			cmd.CommandType = MapCommandType(query.CommandType);
			var queryParams = query.QueryParameters == null
				? dataParams
				: query.QueryParameters.Select(queryParameter =>
				{
					var dataParameter = dataParams?.FirstOrDefault(p => string.Equals(p.Name, queryParameter.Name, StringComparison.OrdinalIgnoreCase)) ?? new DataParameter();
					if (dataParameter.Name != null)
						return dataParameter;

					// Unmatched parameters get the query's value expression itself as their value,
					// not an evaluated result.
					return new DataParameter(queryParameter.Name, (object)queryParameter.Value);
				}).ToArray();
			if (query.QueryParameters != null && query.QueryParameters.Any())
				SetCommandParameters(queryParams, cmd, dbConnectionAdapter);
			return cmd;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DbConnection CreateConnection(this IDataProvidersFactory dbFactories,
			ConnectionProperties connectionProperties,
			Func<ExpressionInfo, object> evalFunc,
			LoginPasswordCredentials credentials,
			ResourceLocator resourceLocator,
			Func<GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs, object> locateDataSource)
		{
			var dataProviderName = connectionProperties.DataProvider;
			var dbProviderFactory = dbFactories.GetFactory(dataProviderName);
			var dbConnectionAdapter = dbFactories.GetAdapter(dataProviderName);
			// The adapter may be null for any provider and is checked at each use, but a missing
			// factory is fatal.
			if (dbProviderFactory == null)
				throw DataProcessingException.DataProviderNotFound(dataProviderName);

			var connection = dbProviderFactory.CreateConnection();
			// The string is evaluated first. For a Binary connect string type, a factory that can
			// supply external connection strings then translates the evaluated string.
			var connectionString = EvaluateExpressionAsString(connectionProperties.ConnectString, evalFunc);
			if (dbFactories is GrapeCity.BI.Data.DataProviders.IConnectionStringProvider connectionStringProvider && connectionProperties.ConnectStringType == ConnectStringType.Binary)
				connectionString = connectionStringProvider.GetExternalConnectionString(connectionString);

			// Adapters that support it set the string themselves and receive a context carrying
			// resourceLocator. Otherwise the plain ConnectionString property is used.
			if (dbConnectionAdapter != null && dbConnectionAdapter.IsSetConnectionStringSupported)
				dbConnectionAdapter.SetConnectionString(connection, connectionString, new DbConnectionAdapterContext(resourceLocator));
			else
				connection.ConnectionString = connectionString;

			// Credentials are applied only when a login is given and the adapter accepts
			// credentials. Otherwise they are silently not used.
			if (credentials.Login != null && dbConnectionAdapter != null && dbConnectionAdapter.IsCredentialsSupported)
				dbConnectionAdapter.SetCredentials(connection, credentials);

			if (locateDataSource != null && dbConnectionAdapter is IDbConnectionAdapterWithDataSource adapterWithDataSource)
				adapterWithDataSource.SetDataSourceLocator(connection, args => args.SetData(locateDataSource(args)));

			return connection;
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static DbConnection CreateConnection(this IDataProvidersFactory dbFactories,
			ConnectionProperties connectionProperties,
			LoginPasswordCredentials credentials,
			ResourceLocator resourceLocator,
			Action<GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs> locateDataSource)
		{
			var dataProviderName = connectionProperties.DataProvider;
			var dbProviderFactory = dbFactories.GetFactory(dataProviderName);
			var dbConnectionAdapter = dbFactories.GetAdapter(dataProviderName);
			if (dbProviderFactory == null)
				throw DataProcessingException.DataProviderNotFound(dataProviderName);

			var connection = dbProviderFactory.CreateConnection();
			var connectionStringExpr = connectionProperties.ConnectString;
			// Here the Binary translation runs before evaluation, on the expression's string form,
			// and the result is converted back into an expression.
			if (dbFactories is GrapeCity.BI.Data.DataProviders.IConnectionStringProvider connectionStringProvider && connectionProperties.ConnectStringType == ConnectStringType.Binary)
				connectionStringExpr = (ExpressionInfo)connectionStringProvider.GetExternalConnectionString((string)connectionStringExpr);

			// In cases where we know the expression is constant, no need for the expensive expression evaluation.
			var connectionString = connectionStringExpr.EvalConstString();
			if (dbConnectionAdapter != null && dbConnectionAdapter.IsSetConnectionStringSupported)
				dbConnectionAdapter.SetConnectionString(connection, connectionString, new DbConnectionAdapterContext(resourceLocator));
			else
				connection.ConnectionString = connectionString;

			if (credentials.Login != null && dbConnectionAdapter != null && dbConnectionAdapter.IsCredentialsSupported)
				dbConnectionAdapter.SetCredentials(connection, credentials);

			if (locateDataSource != null && dbConnectionAdapter is IDbConnectionAdapterWithDataSource adapterWithDataSource)
				adapterWithDataSource.SetDataSourceLocator(connection, locateDataSource);

			return connection;
		}

		/// <summary>
		/// A null expression yields an empty string. Constants are evaluated without the delegate,
		/// with a null constant becoming empty. A non-constant expression with no delegate also
		/// yields empty, and Convert.ToString turns a null result into empty.
		/// </summary>
		private static string EvaluateExpressionAsString(ExpressionInfo expression, Func<ExpressionInfo, object> evalFunc)
		{
			if (expression == null)
				return string.Empty;

			if (expression.IsConstant)
				return (expression.EvalConst(false) ?? string.Empty).ToString();

			return evalFunc != null
				? Convert.ToString(evalFunc(expression))
				: string.Empty;
		}

		/// <summary>
		/// Any command type outside the three handled values throws, so unsupported types fail
		/// while the command is built rather than at execution.
		/// </summary>
		private static CommandType MapCommandType(QueryCommandType rdlCommandType)
		{
			switch (rdlCommandType)
			{
				case QueryCommandType.Text:
					return CommandType.Text;
				case QueryCommandType.TableDirect:
					return CommandType.TableDirect;
				case QueryCommandType.StoredProcedure:
					return CommandType.StoredProcedure;
				default:
					throw new Exception("Unexpected QueryCommandType: " + rdlCommandType);
			}
		}

		/// <summary>
		/// This is a lazy iterator, so the null check runs only when enumeration starts, at ToList
		/// in SetCommandParameters.
		/// </summary>
		private static IEnumerable<CommandParameter> GetDatabaseParameters(IEnumerable<DataParameter> queryParameters)
		{
			if (queryParameters == null)
				throw new ArgumentNullException(nameof(queryParameters));

			foreach (var queryParameter in queryParameters)
				yield return new CommandParameter(queryParameter.Name, queryParameter.Value);
		}

		private static IEnumerable<DbParameter> BuildDbParameters(IEnumerable<DataParameter> queryParameters, DbCommand command)
		{
			if (queryParameters == null)
				throw new ArgumentNullException(nameof(queryParameters));
			if (command == null)
				throw new ArgumentNullException(nameof(command));

			foreach (var queryParameter in queryParameters)
			{
				var dbParameter = command.CreateParameter();
				dbParameter.ParameterName = queryParameter.Name;
				// A null value becomes DBNull.Value, which ADO.NET providers require to send a SQL
				// NULL.
				dbParameter.Value = queryParameter.Value ?? DBNull.Value;
				yield return dbParameter;
			}
		}

		/// <summary>
		/// A NotSupportedException from either path is swallowed, and the command keeps whatever
		/// parameter state it had when the exception occurred.
		/// </summary>
		private static void SetCommandParameters(IEnumerable<DataParameter> queryParameters, DbCommand command, IDbConnectionAdapter adapter)
		{
			try
			{
				var dbCommandParametersAdapter = adapter as IDbCommandParametersAdapter;
				if (dbCommandParametersAdapter != null)
				{
					var commandParameters = GetDatabaseParameters(queryParameters);
					// The adapter receives a materialized read-only list, so it cannot alter the
					// collection built here.
					dbCommandParametersAdapter.SetParameters(command, new ReadOnlyCollection<CommandParameter>(commandParameters.ToList()));
				}
				else
				{
					var dbParameters = BuildDbParameters(queryParameters, command);
					// Existing parameters are cleared before the new ones are added, so parameters
					// already on the command are replaced rather than duplicated. The lazy
					// sequence is enumerated by ToArray only after the clear.
					command.Parameters.Clear();
					command.Parameters.AddRange(dbParameters.ToArray());
				}
			}
			catch (NotSupportedException)
			{
			}
		}
	}
}

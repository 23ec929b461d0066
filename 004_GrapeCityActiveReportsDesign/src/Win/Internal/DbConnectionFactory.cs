/*
 * Builds ADO.NET connections and commands for report data sources, resolving the data-provider
 * factory, resource locator and data-source locator from the service provider on each access.
 * CreateCommand gets a connection from the provider factory, then fills in command text, timeout,
 * type and parameters from a DbQuery, returning null when no connection is made or setup fails. A
 * locate-data callback goes to the provider, so providers asking for data by name are answered
 * from the current report's data sets or from a data set built from the query.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using LocateDataSourceArgs = global::GrapeCity.ActiveReports.Core.Rendering.Data.LocateDataSourceArgs;
	internal class DbConnectionFactory : ConnectionFactory
	{
		private IServiceProvider _serviceProvider;

		public DbConnectionFactory(IServiceProvider services)
		{
			_serviceProvider = services;
		}

		/// <summary>
		/// Resolved on every access rather than stored, so whatever service the provider holds at
		/// call time is used.
		/// </summary>
		private IDataProvidersFactory DataProviders => _serviceProvider.GetService<IDataProvidersFactory>();

		private ResourceLocator ResourceLocator => _serviceProvider.FindService<ResourceLocator>();

		private DataSourceLocatorBase DataSourceLocator => _serviceProvider.FindService<DataSourceLocatorBase>();

		public DbConnection CreateConnection(PageReportModel.ConnectionProperties connectionProperties, DataSourceCredentials credentials)
		{
			// With no query, the callback can only answer names matching existing report data
			// sets; for other names it passes a null data set on.
			return CreateConnection(connectionProperties, credentials, GetCommandLocateDataFn(null));
		}

		public DbCommand CreateCommand(PageReportModel.ConnectionProperties connectionProperties, DbQuery query, DataSourceCredentials credentials)
		{
			if (connectionProperties == null)
			{
				throw new ArgumentNullException(nameof(connectionProperties));
			}
			if (query == null)
			{
				throw new ArgumentNullException(nameof(query));
			}

			var connection = CreateConnection(connectionProperties, credentials, GetCommandLocateDataFn(query));

			// The provider factory may hand back null, and callers then get null rather than an
			// exception.
			if (connection == null)
			{
				return null;
			}
			var command = connection.CreateCommand();
			if (command == null)
			{
				throw new Exception("CreateCommand returned a null object.");
			}
			// The connection is attached only when the provider's CreateCommand left it unset.
			if(command.Connection == null) command.Connection = connection;

			try
			{

				command.CommandText = query.CommandText;
				command.CommandTimeout = query.Timeout;
				command.CommandType = query.CommandType;

				// Parameters go through the provider's IDbCommandParametersAdapter when it has
				// one; otherwise SetCommandParameters adds plain DbParameters.
				if (query.Parameters != null && query.Parameters.Length > 0)
				{
					SetCommandParameters(DataProviders.GetAdapter(connectionProperties.DataProvider) as IDbCommandParametersAdapter, query.Parameters, command);
				}
				return command;
			}
			catch (DataException e) when (e.GetType().Name == "ExcelDataProviderException")
			{
				// Only a DataException whose runtime type name is ExcelDataProviderException is
				// rethrown; any other failure while setting up the command turns into a null
				// result below.
				throw;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private DbConnection CreateConnection(PageReportModel.ConnectionProperties connectionProperties, DataSourceCredentials credentials, Action<LocateDataSourceArgs> locateDataSource)
		{
			if (connectionProperties == null)
			{
				return null;
			}
			try
			{
				// Empty credentials map to LoginPasswordCredentials.Empty, otherwise user name and
				// password are copied into a new login object. The ArgumentException handler only
				// rethrows, so every exception propagates unchanged.
				return DataProviders.CreateConnection(connectionProperties, credentials.AreEmpty ? LoginPasswordCredentials.Empty : new LoginPasswordCredentials(credentials.UserName, credentials.Password), ResourceLocator, locateDataSource);
			}
			catch (ArgumentException)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns null when no DataSourceLocatorBase service is registered, so the provider gets
		/// no callback. The lambda captures the locator and the query. It does nothing when the
		/// locator has no report, converts the provider's parameters to DataParameters, asks the
		/// locator for data, and passes data back through args.SetData only when some was found.
		/// </summary>
		private Action<LocateDataSourceArgs> GetCommandLocateDataFn(DbQuery query)
		{
			var locatorService = DataSourceLocator;
			if (locatorService == null)
			{
				return null;
			}
			return args =>
			{
				var report = locatorService.Report;
				if (report == null)
				{
					return;
				}
				// A report data set with the requested name wins over one built from the query.
				var dataset = report.DataSets.FirstOrDefault(x => x.Name == args.Name) ?? CreateDataSet(query, args);
				var data = GrapeCity.ActiveReports.Internal.LocateDataSourceArgsFactory.Create(report, dataset, args.Parameters.Select(x => new DataParameter(x.ParameterName, x.Value)).ToArray());
				locatorService.LocateDataSource(data);
				if (data.Data != null) args.SetData(data.Data);
			};
		}

		/// <summary>
		/// Builds a detached data set named after the request, copying command text, mapped command
		/// type and timeout; a null query gives null.
		/// </summary>
		private static PageReportModel.DataSet CreateDataSet(DbQuery query, LocateDataSourceArgs args)
		{
			if (query == null)
			{
				return null;
			}
			var dataSet = new PageReportModel.DataSet
			{
				Name = args.Name,
				Query =
				{
					CommandText = (ExpressionInfo)query.CommandText,
					CommandType = MapCommandType(query.CommandType),
					Timeout = query.Timeout
				}
			};
			return dataSet;
		}

		public DbCommandBuilder CreateCommandBuilder(string dataProviderName)
		{
			// Returns the command builder of the ADO.NET factory registered under the given
			// provider name.
			return DataProviders.GetFactory(dataProviderName).CreateCommandBuilder();
		}

		private static void SetCommandParameters(IDbCommandParametersAdapter adapter, DbQueryParameter[] queryParameters, DbCommand command)
		{
			if (adapter is object)
			{
				var commandParameters = new List<CommandParameter>();
				foreach (var queryParameter in queryParameters)
				{
					if (commandParameters.All(p => p.Name != queryParameter.Name) && queryParameter != null)
					{
						var parameter = new CommandParameter(queryParameter.Name, queryParameter.Value);
						commandParameters.Add(parameter);
					}
				}
				adapter.SetParameters(command, commandParameters);
				return;
			}
			command.Parameters.Clear();
			foreach (var queryParameter in queryParameters)
			{
				var parameter = command.CreateParameter();
				parameter.ParameterName = queryParameter.Name;
				parameter.Value = queryParameter.Value ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
		}

		/// <summary>
		/// Any CommandType other than the three listed becomes Text.
		/// </summary>
		private static PageReportModel.QueryCommandType MapCommandType(CommandType adoCommandType)
		{
			switch (adoCommandType)
			{
				case CommandType.Text:
					return PageReportModel.QueryCommandType.Text;
				case CommandType.StoredProcedure:
					return PageReportModel.QueryCommandType.StoredProcedure;
				case CommandType.TableDirect:
					return PageReportModel.QueryCommandType.TableDirect;
				default:
					return PageReportModel.QueryCommandType.Text;
			}
		}

	}
}

/*
 * Produces schema information for the designer from report data sources, in two ways. The
 * connection-level path evaluates the data source's connection properties and looks up a schema
 * function registered for the provider's invariant name in the configured data providers. It then
 * opens a connection and passes it to that function. The query-level path evaluates a dataset
 * query, builds a command for it, and reads the result schema through DataSourceHelper. Failures
 * are wrapped in DataSourceException with a code naming the stage that failed, and the dataset
 * overload raises GetSchemaStarted and GetSchemaCompleted around the query path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
	internal class DataSourceSchemaService : DataSourceSchemaProvider
	{
		private readonly IServiceProvider _serviceProvider;
		/// <summary>
		/// Maps a provider invariant name to its schema function, or to null. Configuration is read
		/// only when Value is first accessed.
		/// </summary>
		private readonly Lazy<Func<string, Func<DbConnection, DataSchema>>> _schemaProvidersFactory;

		/// <summary>
		/// These services are resolved from the service provider each time the property is read,
		/// not cached.
		/// </summary>
		private ConnectionFactory ConnectionProvider => _serviceProvider.GetService<ConnectionFactory>();

		private IExpressionEvaluatorService Evaluator => _serviceProvider.FindService<IExpressionEvaluatorService>();

		private ResourceLocator ResourceLocator => _serviceProvider.FindService<ResourceLocator>();

		public DataSourceSchemaService(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			// The lookup built by CreateSchemaProvidersFactory is wrapped by Memoize before being
			// stored in the Lazy.
			_schemaProvidersFactory = new Lazy<Func<string, Func<DbConnection, DataSchema>>>(() => CreateSchemaProvidersFactory(serviceProvider.GetService<IConfigurationManager>().DataProviders).Memoize());
		}

		public event SchemaEventHandler GetSchemaStarted;

		public event SchemaEventHandler GetSchemaCompleted;

		/// <summary>
		/// If the query path throws DataSourceException, view stays null and GetSchemaCompleted
		/// still fires with a null view. Any other exception propagates, and the completed event is
		/// not raised.
		/// </summary>
		public DataSchema2 GetSchema(DataSource dataSource, IDataSet dataSet, DataSourceCredentials credentials)
		{
			OnGetSchemaStarted(dataSource, dataSet);
			DataSchema2 view = null;
			try
			{
				view = GetSchema(
					dataSource,
					dataSet.Query, credentials);
			}
			catch (DataSourceException cex)
			{
				string message = string.Format(CommonResources.ErrorRetrievingSchemaMessage, cex.Message);
			}
			OnGetSchemaCompleted(view, dataSource, dataSet);
			return view;
		}

		private ConnectionProperties GetConnectionProperties(DataSource dataSource)
		{
			var source = dataSource;
			var connectionProperties = source.GetConnectionProperties(_serviceProvider);
			// Expression-based connection values are evaluated before the properties are used to
			// build connections or commands.
			return connectionProperties.Evaluate(Evaluator);
		}

		public DataSchema GetSchema(DataSource dataSource, DataSourceCredentials credentials)
		{
			try
			{
				var connectionProperties = GetConnectionProperties(dataSource);
				return GetSchema(connectionProperties, credentials);
			}
			catch (DataSourceException cex)
			{
				var code = cex.Code;
				// A missing schema provider becomes NotSupportedException naming the data source's
				// configured DataProvider. Any other code is rethrown with `throw;`, which keeps
				// the original stack trace.
				if (cex.Code == DataSourceException.Codes.SchemaProviderUnavaliable)
				{
					throw new NotSupportedException(string.Format(CommonResources.NoSchemaProvider, dataSource.ConnectionProperties.DataProvider));
				}
				else
				{
					throw;
				}
			}
		}

		public DataSchema GetSchema(ConnectionProperties connectionProperties, DataSourceCredentials credentials)
		{
			// The lookup returns null when no configured provider matches the name or none of the
			// matches defines a SchemaProvider.
			var schemaProvider = _schemaProvidersFactory.Value(connectionProperties.DataProvider);
			if (schemaProvider == null)
			{
				throw new DataSourceException(DataSourceException.Codes.SchemaProviderUnavaliable);
			}

			// Failures here are already wrapped as UnableToCreateConnection by CreateConnection.
			var connection = CreateConnection(connectionProperties, credentials);
			try
			{
				connection.Open();
			}
			catch (Exception ex)
			{
				throw new DataSourceException(DataSourceException.Codes.UnableToOpenConnection, ex);
			}

			try
			{
				return schemaProvider(connection);
			}
			catch (Exception ex)
			{
				throw new DataSourceException(DataSourceException.Codes.UnableToRetreiveSchema, ex);
			}
			finally
			{
				// The connection is closed whether the schema function returns or throws.
				connection.Close();
			}
		}

		private DbConnection CreateConnection(ConnectionProperties connectionProperties, DataSourceCredentials credentials)
		{
			try
			{
				var connection = ConnectionProvider.CreateConnection(connectionProperties, credentials);
				return connection;
			}
			catch (Exception ex)
			{
				throw new DataSourceException(DataSourceException.Codes.UnableToCreateConnection, ex);
			}
		}

		public DataSchema2 GetSchema(DataSource dataSource, Query query, DataSourceCredentials credentials)
		{
			// A null query or null connection properties gives a null schema instead of an
			// exception.
			if (query == null)
			{
				return null;
			}

			ConnectionProperties connectionProperties = GetConnectionProperties(dataSource);
			if (connectionProperties == null)
			{
				return null;
			}

			DbCommand command = null;
			try
			{
				var dbQuery = query.Evaluate(Evaluator);

				command = ConnectionProvider.CreateCommand(connectionProperties, dbQuery, credentials);
				command.Connection.Open();
				// The flag is true only when the provider name is exactly "OLEDB". This comparison
				// is case-sensitive, unlike the invariant-name match in
				// CreateSchemaProvidersFactory.
				return DataSourceHelper.GetSchema(command, connectionProperties.DataProvider == "OLEDB");
			}
			catch (TypeInitializationException)
			{
				throw;
			}
			catch (System.IO.FileLoadException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError, ex);
			}
			finally
			{
				// command is null when query evaluation or CreateCommand threw, so there is no
				// connection to close.
				if (command != null)
				{
					command.Connection.Close();
				}
			}
		}

		private void OnGetSchemaStarted(DataSource dataSource, IDataSet dataSet)
		{
			GetSchemaStarted?.Invoke(this, new SchemaEventArgs(null, dataSource, dataSet));
		}

		private void OnGetSchemaCompleted(DataSchema2 view, DataSource dataSource, IDataSet dataSet)
		{
			GetSchemaCompleted?.Invoke(this, new SchemaEventArgs(view, dataSource, dataSet));
		}

		private static Func<string, Func<DbConnection, DataSchema>> CreateSchemaProvidersFactory(IEnumerable<DataProviderInfo> config)
		{
			// Picks the first configured entry whose InvariantName matches case-insensitively and
			// has a non-null SchemaProvider. For example, given "SqlClient" with no provider
			// followed by "sqlclient" with one, the name "SQLCLIENT" yields the second entry's
			// function, and an unmatched name yields null.
			return dataProviderName => config
						.Where(x => string.Equals(x.InvariantName, dataProviderName, StringComparison.InvariantCultureIgnoreCase))
						.Select(x => x.SchemaProvider)
						.FirstOrDefault(x => x != null);
		}
	}

}

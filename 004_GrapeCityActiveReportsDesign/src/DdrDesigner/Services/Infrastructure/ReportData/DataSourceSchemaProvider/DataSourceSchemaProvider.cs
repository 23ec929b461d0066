/*
 * Reads database schemas for report data sources. The query path evaluates the connection
 * properties and the data set's query with the expression evaluator, opens the command's
 * connection and asks DataSourceHelper for the result shape. The other path opens a plain
 * connection and hands it to a schema provider chosen by data provider name from the configured
 * providers. Failures are wrapped in DataSourceException with a code naming the failed step.
 * Services are fetched from the service provider on each access instead of being cached.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceSchemaProvider
{
    internal class DataSourceSchemaProvider : IDataSourceSchemaProvider
    {
        /// <summary>
        /// Built on first use from the configured data providers, it maps a provider name to a
        /// function that reads a schema from an open connection, or to null when no provider fits.
        /// </summary>
        private readonly Lazy<Func<string, Func<DbConnection, DataSchema>>> _schemaProvidersFactory;
        private readonly IServiceProvider _serviceProvider;
        private IConnectionProvider ConnectionProvider => _serviceProvider.GetService<IConnectionProvider>();
        private IExpressionEvaluatorService Evaluator => _serviceProvider.FindService<IExpressionEvaluatorService>();
        private ResourceLocator ResourceLocator => _serviceProvider.FindService<ResourceLocator>();

        public DataSourceSchemaProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _schemaProvidersFactory = new Lazy<Func<string, Func<DbConnection, DataSchema>>>(() =>
                CreateSchemaProvidersFactory(_serviceProvider.GetService<IConfigurationManager>().DataProviders).Memoize());
        }

        /// <summary>
        /// A DataSourceException leaves the schema null, and Completed is still raised with that
        /// null view. Other exceptions propagate, and then Completed is not raised.
        /// </summary>
        public ISchemaView GetSchema(DataSource dataSource, IDataSet dataSet, Credentials credentials)
        {
            OnGetSchemaStarted(dataSource, dataSet);

            ISchemaView schema = null;
            try
            {
                schema = GetSchema(dataSource, dataSet.Query, credentials);
            }
            catch (DataSourceException ex)
            {
                var message = string.Format(CommonResources.ErrorRetrievingSchemaMessage, ex.Message);
            }

            OnGetSchemaCompleted(schema, dataSource, dataSet);
            return schema;
        }

        /// <summary>
        /// Names are matched to invariant names ignoring case, so "sqlclient" finds "SqlClient". On
        /// a match, the schema provider type is loaded by name, one instance is created and its
        /// public GetSchema method is found by reflection. The returned function invokes that
        /// method with the connection each time it is called.
        /// </summary>
        private static Func<string, Func<DbConnection, DataSchema>>
            CreateSchemaProvidersFactory(IEnumerable<DataProviderInfo> config)
        {
            return dataProviderName =>
            {
                var provider = config.FirstOrDefault(x =>
                    string.Equals(x.InvariantName, dataProviderName, StringComparison.InvariantCultureIgnoreCase));
                // The configured provider is a struct: a default one (no invariant name) means no match. Its
                // schema provider is created from the configured type name, as SchemaProvidersFactory does.
                if (provider.InvariantName == null || string.IsNullOrEmpty(provider.SchemaProviderAssemblyQualifiedName)) return null;
                var providerType = Type.GetType(provider.SchemaProviderAssemblyQualifiedName);
                if (providerType == null) return null;
                var schemaProvider = Activator.CreateInstance(providerType);
                var method = providerType.GetMethod("GetSchema");
                return conn => (DataSchema) method.Invoke(schemaProvider, new object[] {conn});
            };
        }

        private ConnectionProperties GetConnectionProperties(DataSource dataSource) =>
            dataSource.GetConnectionProperties(_serviceProvider).Evaluate(Evaluator);

        /// <summary>
        /// A missing schema provider becomes NotSupportedException naming the data source's
        /// provider. Other data source errors are rethrown with their stack kept.
        /// </summary>
        public DataSchema GetSchema(DataSource dataSource, Credentials credentials)
        {
            try
            {
                var connectionProperties = GetConnectionProperties(dataSource);
                return GetSchema(connectionProperties, credentials);
            }
            catch (DataSourceException ex)
            {
                switch (ex.Code)
                {
                    case DataSourceException.Codes.SchemaProviderUnavaliable:
                        throw new NotSupportedException(string.Format(CommonResources.NoSchemaProvider,
                            dataSource.ConnectionProperties.DataProvider));
                    default:
                        throw;
                }
            }
        }

        public DataSchema GetSchema(ConnectionProperties connectionProperties, Credentials credentials)
        {
            // The provider is resolved before any connection is made, so an unsupported provider
            // fails without contacting the database.
            var schemaProviderFunc = _schemaProvidersFactory.Value(connectionProperties.DataProvider);
            if (schemaProviderFunc == null)
                throw new DataSourceException(DataSourceException.Codes.SchemaProviderUnavaliable);

            DbConnection connection = CreateConnection(connectionProperties, credentials);

            try
            {
                connection.Open();
            }
            catch (Exception e)
            {
                throw new DataSourceException(DataSourceException.Codes.UnableToOpenConnection, e);
            }

            // This try starts only after Open succeeds, so the finally closes the connection
            // whether reading the schema succeeds or fails.
            try
            {
                var schema = schemaProviderFunc(connection);
                return schema;
            }
            catch (Exception e)
            {
                throw new DataSourceException(DataSourceException.Codes.UnableToRetreiveSchema, e);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Any failure from the connection provider becomes UnableToCreateConnection, with the
        /// original as the inner exception.
        /// </summary>
        private DbConnection CreateConnection(ConnectionProperties connectionProperties, Credentials credentials)
        {
            try
            {
                return ConnectionProvider.CreateConnection(connectionProperties, credentials);
            }
            catch (Exception e)
            {
                throw new DataSourceException(DataSourceException.Codes.UnableToCreateConnection,
                    e);
            }
        }

        public event GetSchemaCompletedEventHandler GetSchemaStarted;

        public event GetSchemaCompletedEventHandler GetSchemaCompleted;

        /// <summary>
        /// Returns null, not an exception, when the query is null or the evaluated connection
        /// properties are null. The "OLEDB" test is exact and case-sensitive. Type initialization
        /// and assembly load failures pass through unchanged. All other errors, including those
        /// from evaluating the query, become ExecuteQueryError.
        /// </summary>
        public ISchemaView GetSchema(DataSource dataSource, Query query, Credentials credentials)
        {
            if (query == null)
            {
                return null;
            }

            var connectionProperties = GetConnectionProperties(dataSource);

            if (connectionProperties == null)
            {
                return null;
            }

            DbCommand command = null;
            try
            {
                var evaluatedQuery = query.Evaluate(Evaluator);
                command = ConnectionProvider.CreateCommand(connectionProperties, evaluatedQuery, credentials);
                command.Connection.Open();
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
            catch (Exception e)
            {
                throw new DataSourceException(DataSourceException.Codes.ExecuteQueryError,
                    e);
            }
            finally
            {
                // The command is null when creating it failed, so there is then no connection to
                // close.
                if (command != null)
                {
                    command.Connection.Close();
                }
            }
        }

        private void OnGetSchemaStarted(DataSource dataSource, IDataSet dataSet)
        {
            // Started carries a null view because no schema has been read yet.
            GetSchemaStarted?.Invoke(this, new GetSchemaCompletedEventArgs(null, dataSource, dataSet));
        }

        private void OnGetSchemaCompleted(ISchemaView view, DataSource dataSource, IDataSet dataSet)
        {
            GetSchemaCompleted?.Invoke(this, new GetSchemaCompletedEventArgs(view, dataSource, dataSet));
        }
    }
}

/*
 * Implements IDataSourceService by forwarding every call to a single ReportDataSourceService,
 * which is built from the service provider passed to the constructor. Each data operation first
 * asks GetDataSourceSchemaProvider which service should handle the given data source. It then
 * passes its arguments on unchanged and returns that service's result. The inner service's eight
 * started and completed events are raised again from this object, so listeners subscribe here and
 * see the router as the sender. The inner service is created once and kept for the router's
 * lifetime, and AvailableDataProviders reads it directly.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Extensibility.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
#pragma warning disable CS1591
    internal sealed class DataSourceSchemaRouter : IDataSourceService
    {
        /// <summary>
        /// The only backing service. Every routed call ends here, because
        /// GetDataSourceSchemaProvider returns this field whatever data source it is given.
        /// </summary>
        private readonly ReportDataSourceService _localDataSourceSchemaProvider;

        public DataSourceSchemaRouter(IServiceProvider serviceProvider)
        {
            _localDataSourceSchemaProvider =
                new ReportDataSourceService(serviceProvider);
            // Forwarding is wired as soon as the inner service exists. An event the inner service
            // raised before this call would have no handler and would not reach the router's
            // listeners.
            RegisterDataSourceSchemaProviderEvents(_localDataSourceSchemaProvider);
        }

        /// <summary>
        /// Raised again from the inner service with this router as sender. The event is null while
        /// nobody has subscribed, which the forwarding lambdas handle with ?.Invoke.
        /// </summary>
        public event ValidateQueryEventHandler ValidateQueryCompleted;

        public event ValidateQueryEventHandler ValidateQueryStarted;

        public event ValidateDataSourceEventHandler ValidateDataSourceCompleted;

        public event ValidateDataSourceEventHandler ValidateDataSourceStarted;

        public event GetSchemaEventHandler GetSchemaCompleted;

        public event GetSchemaEventHandler GetSchemaStarted;

        public event GetParametersEventHandler GetParametersCompleted;

        public event GetParametersEventHandler GetParametersStarted;

        /// <summary>
        /// Attaches one lambda per event, and each lambda swaps the sender for this router while
        /// keeping the event args as given. The handlers are never detached, so the inner service
        /// holds a reference to this router for as long as it lives.
        /// </summary>
        private void RegisterDataSourceSchemaProviderEvents(IDataSourceService provider)
        {
            provider.ValidateQueryCompleted += (sender, e) => ValidateQueryCompleted?.Invoke(this, e);
            provider.ValidateQueryStarted += (sender, e) => ValidateQueryStarted?.Invoke(this, e);
            provider.ValidateDataSourceCompleted += (sender, e) => ValidateDataSourceCompleted?.Invoke(this, e);
            provider.ValidateDataSourceStarted += (sender, e) => ValidateDataSourceStarted?.Invoke(this, e);
            provider.GetSchemaCompleted += (sender, e) => GetSchemaCompleted?.Invoke(this, e);
            provider.GetSchemaStarted += (sender, e) => GetSchemaStarted?.Invoke(this, e);
            provider.GetParametersCompleted += (sender, e) => GetParametersCompleted?.Invoke(this, e);
            provider.GetParametersStarted += (sender, e) => GetParametersStarted?.Invoke(this, e);
        }

        /// <summary>
        /// Chooses the service that handles a data source. The dataSource argument is not read, so
        /// every data source, including null, maps to the same local service.
        /// </summary>
        private IDataSourceService GetDataSourceSchemaProvider(PageReportModel.DataSource dataSource)
        {
            return _localDataSourceSchemaProvider;
        }

        /// <summary>
        /// maxRows is passed through untouched, so its limits and meaning are whatever the inner
        /// service gives them.
        /// </summary>
        public DataTable Execute(PageReportModel.DataSource dataSource, Credentials2 valuesProvider, PageReportModel.Query query, int maxRows)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.Execute(dataSource, valuesProvider, query, maxRows);
        }

        /// <summary>
        /// Query-based overload. The IDataSet overload below differs only in which object it
        /// forwards.
        /// </summary>
        public ICollection<IDataParameter> GetParameters(PageReportModel.DataSource dataSource, PageReportModel.Query query, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.GetParameters(dataSource, query, valuesProvider);
        }

        public ICollection<IDataParameter> GetParameters(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.GetParameters(dataSource, dataSet, valuesProvider);
        }

        /// <summary>
        /// Returns nothing. The result arrives through the inner service's GetParametersCompleted,
        /// which this router raises again. synchronizingObject is handed on as given.
        /// </summary>
        public void GetParametersAsync(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet, Credentials2 valuesProvider, ISynchronizeInvoke synchronizingObject)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            provider.GetParametersAsync(dataSource, dataSet, valuesProvider, synchronizingObject);
        }

        /// <summary>
        /// Reads the schema of the whole data source, with no query or data set involved.
        /// </summary>
        public GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema GetSchema(PageReportModel.DataSource dataSource, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.GetSchema(dataSource, valuesProvider);
        }

        public ISchemaModel GetSchema(PageReportModel.DataSource dataSource, PageReportModel.Query query, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.GetSchema(dataSource, query, valuesProvider);
        }

        public ISchemaModel GetSchema(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.GetSchema(dataSource, dataSet, valuesProvider);
        }

        /// <summary>
        /// Like the other Async methods, this one reports its result through the matching Completed
        /// event rather than a return value.
        /// </summary>
        public void GetSchemaAsync(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet, Credentials2 valuesProvider, ISynchronizeInvoke synchronizingObject)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            provider.GetSchemaAsync(dataSource, dataSet, valuesProvider, synchronizingObject);
        }

        public DataTable Validate(PageReportModel.DataSource dataSource, Credentials2 valuesProvider, PageReportModel.Query query)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.Validate(dataSource, valuesProvider, query);
        }

        /// <summary>
        /// verify defaults to true only when the call is made through this class. Callers typed as
        /// IDataSourceService get the interface's default, because C# binds optional defaults to
        /// the static type.
        /// </summary>
        public DataSourceValidationOutcome ValidateDataSource(PageReportModel.DataSource dataSource, Credentials2 valuesProvider, bool verify = true)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.ValidateDataSource(dataSource, valuesProvider, verify);
        }

        public void ValidateDataSourceAsync(PageReportModel.DataSource dataSource, Credentials2 valuesProvider, ISynchronizeInvoke synchronizingObject, bool verify = true)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            provider.ValidateDataSourceAsync(dataSource, valuesProvider, synchronizingObject, verify);
        }

        public QueryValidationOutcome ValidateQuery(PageReportModel.DataSource dataSource, PageReportModel.Query query, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.ValidateQuery(dataSource, query, valuesProvider);
        }

        public QueryValidationOutcome ValidateQuery(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet, Credentials2 valuesProvider)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            return provider.ValidateQuery(dataSource, dataSet, valuesProvider);
        }

        public void ValidateQueryAsync(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet, Credentials2 valuesProvider, ISynchronizeInvoke synchronizingObject)
        {
            var provider = GetDataSourceSchemaProvider(dataSource);
            provider.ValidateQueryAsync(dataSource, dataSet, valuesProvider, synchronizingObject);
        }

        /// <summary>
        /// Read straight from the field rather than through GetDataSourceSchemaProvider, because no
        /// data source is involved.
        /// </summary>
        public GrapeCity.ActiveReports.Configuration.DataProviderInfo[] AvailableDataProviders
        {
            get
            {
                return _localDataSourceSchemaProvider.AvailableDataProviders;
            }
        }
    }
#pragma warning restore CS1591
}

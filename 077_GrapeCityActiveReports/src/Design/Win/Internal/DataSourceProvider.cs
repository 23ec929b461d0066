/*
 * Provides the designer's data operations: running queries, validating queries and data sources,
 * and fetching schemas and parameters. Each public operation passes its work to an abstract
 * overload that a derived class implements, and wraps that call with a Started and a Completed
 * event. The synchronous variants raise both events on the calling thread. The async void variants
 * raise Started before returning and then run the work and the Completed event on a thread-pool
 * task. For validation, the Completed event is marshalled through the Invoker carried back on the
 * outcome, while schema and parameter events are raised on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    // Provide data-related services for designer
    internal abstract class DataSourceServiceBase : IDataSourceService
    {
        /// <summary>
        /// The single point where derived classes run a query; the public overloads differ only in
        /// the CommandBehavior and timeout they pass here.
        /// </summary>
        protected abstract GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials, GrapeCity.ActiveReports.PageReportModel.Query query, System.Data.CommandBehavior behavior, int timeout);

        public virtual GrapeCity.ActiveReports.Extensibility.Data.DataTable Execute(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials, GrapeCity.ActiveReports.PageReportModel.Query query, int timeout)
        {
            // SingleResult asks the provider for only the first result set of the query.
            return Execute(dataSource, credentials, query, System.Data.CommandBehavior.SingleResult, timeout);
        }

        public virtual GrapeCity.ActiveReports.Extensibility.Data.DataTable Validate(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials, GrapeCity.ActiveReports.PageReportModel.Query query)
        {
            // SingleRow hints that one row is enough to confirm the query runs and to expose its
            // columns; the timeout of 0 is handed to the derived Execute, which decides what it
            // means.
            return Execute(dataSource, credentials, query, System.Data.CommandBehavior.SingleRow, 0);
        }

        public event ValidateQueryEventHandler ValidateQueryStarted;

        public event ValidateQueryEventHandler ValidateQueryCompleted;

        /// <summary>
        /// The invoker is passed on to the implementation, whose outcome carries an Invoker that
        /// OnValidateQueryCompleted uses to pick the thread for Completed handlers.
        /// </summary>
        protected abstract QueryValidationOutcome ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, Credentials2 credentials, ISynchronizeInvoke invoker);

        public virtual QueryValidationOutcome ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, Credentials2 credentials)
        {
            // Started fires before the work; if the abstract ValidateQuery throws, the exception
            // propagates and Completed is not raised.
            OnValidateQueryStarted(dataSource, dataSet);
            var result = ValidateQuery(dataSource, dataSet.Query, credentials);
            OnValidateQueryCompleted(dataSource, dataSet, result);

            return result;
        }

        /// <summary>
        /// Passes a null invoker, so the synchronous path supplies nothing for marshalling.
        /// </summary>
        public virtual QueryValidationOutcome ValidateQuery(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, Credentials2 credentials) => ValidateQuery(dataSource, query, credentials, null);

        /// <summary>
        /// Being async void, the caller cannot await this or catch its exceptions; Started fires
        /// synchronously before the method returns, and anything thrown inside the task is rethrown
        /// after the await on the captured context.
        /// </summary>
        public virtual async void ValidateQueryAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, Credentials2 credentials, ISynchronizeInvoke invoker)
        {
            OnValidateQueryStarted(dataSource, dataSet);
            await Task.Run(() =>
            {
                // Runs on a thread-pool thread, so handlers see Completed there unless the
                // outcome's Invoker redirects it.
                var result = ValidateQuery(dataSource, dataSet.Query, credentials, invoker);
                OnValidateQueryCompleted(dataSource, dataSet, result);
            });
        }

        private void OnValidateQueryStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
        {
            if (ValidateQueryStarted == null)
                return;
            // No outcome exists yet, so Started handlers get the default value as a placeholder.
            var e = new ValidateQueryEventArgs(dataSource, dataSet, default(QueryValidationOutcome));
            ValidateQueryStarted(this, e);
        }

        private void OnValidateQueryCompleted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, QueryValidationOutcome result)
        {
            if (ValidateQueryCompleted == null)
                return;
            var e = new ValidateQueryEventArgs(dataSource, dataSet, result);
            // With an Invoker, Completed goes through Invoke even when the current thread already
            // owns it; Invoke blocks the worker until the handlers return.
            if (result.Invoker != null)
            {
                result.Invoker.Invoke(ValidateQueryCompleted, new object[] { this, e });
                return;
            }
            ValidateQueryCompleted(this, e);
        }

        public event ValidateDataSourceEventHandler ValidateDataSourceStarted;

        public event ValidateDataSourceEventHandler ValidateDataSourceCompleted;

        protected abstract DataSourceValidationOutcome ValidateDataSource(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials, ISynchronizeInvoke invoker, bool checkRemoteData);

        public virtual DataSourceValidationOutcome ValidateDataSource(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials, bool checkRemoteData)
        {
            return ValidateDataSource(dataSource, credentials, null, checkRemoteData);
        }

        public virtual async void ValidateDataSourceAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials, ISynchronizeInvoke invoker, bool checkRemoteData)
        {
            OnValidateDataSourceStarted(dataSource);
            await Task.Run(() =>
            {
                var result = ValidateDataSource(dataSource, credentials, invoker, checkRemoteData);
                OnValidateDataSourceCompleted(dataSource, result);
            });
        }

        private void OnValidateDataSourceStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            // Started is always raised on the thread that called the public method.
            ValidateDataSourceStarted?.Invoke(this, new ValidateDataSourceEventArgs(dataSource, default(DataSourceValidationOutcome)));
        }

        private void OnValidateDataSourceCompleted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceValidationOutcome result)
        {
            if (ValidateDataSourceCompleted == null)
                return;
            var e = new ValidateDataSourceEventArgs(dataSource, result);
            if (result.Invoker != null)
            {
                // Invoke is used only when the current thread does not own the invoker; otherwise
                // the handlers are called directly.
                if (result.Invoker.InvokeRequired)
                    result.Invoker.Invoke(ValidateDataSourceCompleted, new object[] { this, e });
                else
                    ValidateDataSourceCompleted(this, e);
                return;
            }
            ValidateDataSourceCompleted(this, e);
        }

        public event GetSchemaEventHandler GetSchemaStarted;

        public event GetSchemaEventHandler GetSchemaCompleted;

        /// <summary>
        /// Schema for the whole data source, with no query involved and no events raised.
        /// </summary>
        public abstract GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema GetSchema(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, Credentials2 credentials);

        public abstract ISchemaModel GetSchema(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, Credentials2 credentials);

        /// <summary>
        /// Here an exception from the abstract GetSchema propagates and skips Completed, unlike
        /// GetSchemaAsync.
        /// </summary>
        public virtual ISchemaModel GetSchema(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, Credentials2 credentials)
        {
            OnGetSchemaStarted(dataSource, dataSet);
            var result = GetSchema(dataSource, dataSet.Query, credentials);
            OnGetSchemaCompleted(result, dataSource, dataSet);

            return result;
        }

        public virtual async void GetSchemaAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, Credentials2 credentials, ISynchronizeInvoke invoker)
        {
            OnGetSchemaStarted(dataSource, dataSet);
            await Task.Run(() =>
            {
                // Stays null if the fetch throws, so handlers must treat a null schema as failure.
                ISchemaModel schema = null;
                try
                {
                    schema = GetSchema(dataSource, dataSet.Query, credentials);
                }
                catch (Exception)
                {
                    // A failed fetch is reported to Completed handlers as a null schema.
                }
                // Raised on the worker thread; the invoker argument is not applied to schema
                // events.
                OnGetSchemaCompleted(schema, dataSource, dataSet);
            });
        }

        private void OnGetSchemaStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
        {
            // Started carries a null schema because nothing has been fetched yet.
            GetSchemaStarted?.Invoke(this, new GetSchemaEventArgs(null, dataSource, dataSet));
        }

        private void OnGetSchemaCompleted(ISchemaModel schema, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
        {
            GetSchemaCompleted?.Invoke(this, new GetSchemaEventArgs(schema, dataSource, dataSet));
        }

        public event GetParametersEventHandler GetParametersStarted;

        public event GetParametersEventHandler GetParametersCompleted;

        /// <summary>
        /// Supplied entirely by the derived class; no events are attached to it.
        /// </summary>
        public abstract GrapeCity.ActiveReports.Configuration.DataProviderInfo[] AvailableDataProviders { get; }

        public abstract ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, GrapeCity.ActiveReports.PageReportModel.Query query, Credentials2 credentials);

        /// <summary>
        /// Same Started, work, Completed order as the other synchronous wrappers; a throw from the
        /// abstract call skips Completed.
        /// </summary>
        public virtual ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> GetParameters(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, Credentials2 credentials)
        {
            OnGetParametersStarted(dataSource, dataSet);
            var result = GetParameters(dataSource, dataSet.Query, credentials);
            OnGetParametersCompleted(dataSource, dataSet, result);

            return result;
        }

        public virtual async void GetParametersAsync(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, Credentials2 credentials, ISynchronizeInvoke invoker)
        {
            OnGetParametersStarted(dataSource, dataSet);
            await Task.Run(() =>
            {
                // Unlike GetSchemaAsync, exceptions here are not caught; they escape the task and
                // are rethrown after the await, and Completed is not raised.
                var parameters = GetParameters(dataSource, dataSet.Query, credentials);
                // Raised on the worker thread, as no marshalling is applied to parameter events.
                OnGetParametersCompleted(dataSource, dataSet, parameters);
            });
        }

        private void OnGetParametersStarted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet)
        {
            if (GetParametersStarted == null)
                return;
            // The parameter collection is null in Started because the query has not been examined
            // yet.
            var e = new GetParametersEventArgs(dataSource, dataSet, null);
            GetParametersStarted(this, e);
        }

        private void OnGetParametersCompleted(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, IDataSet dataSet, ICollection<GrapeCity.ActiveReports.Extensibility.Data.IDataParameter> parameters)
        {
            if (GetParametersCompleted == null)
                return;
            // Receives exactly the collection returned by the abstract GetParameters.
            var e = new GetParametersEventArgs(dataSource, dataSet, parameters);
            GetParametersCompleted(this, e);
        }
    }
}

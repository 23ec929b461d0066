/*
 * Forms the event plumbing for data source managers. Query validation, data source validation and
 * parameter discovery each run an abstract operation from a derived class between a Started and a
 * Completed event. The synchronous forms raise both events on the calling thread. The async forms
 * raise Started on the caller, then run the operation and raise Completed on a thread-pool thread,
 * using any ISynchronizeInvoke in the result to marshal Completed. Execute and
 * ValidateConnectionString are left entirely to derived classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Core.Drawing.Gdi;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceSchemaProvider;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
using DataTable = GrapeCity.ActiveReports.Extensibility.Data.DataTable;
using IDataParameter = GrapeCity.ActiveReports.Extensibility.Data.IDataParameter;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.DataSourceSchemaProvider
{
    internal abstract class DataSourceSchemaProviderBase : IDataSourceManager
    {
        public event ValidateQueryCompletedEventHandler ValidateQueryStarted;
        public event ValidateQueryCompletedEventHandler ValidateQueryCompleted;

        /// <summary>
        /// Raises Started, runs the overload that passes a null invoker, and raises Completed
        /// before returning the result.
        /// </summary>
        public virtual QueryValidation ValidateQuery(DataSource dataSource, IDataSet dataSet, Credentials credentials)
        {
            OnValidateQueryStarted(dataSource, dataSet);
            QueryValidation result = ValidateQuery(dataSource, dataSet.Query, credentials);
            OnValidateQueryCompleted(dataSource, dataSet, result);

            return result;
        }

        public abstract DataTable Execute(DataSource dataSource, Credentials credentials, Query query,
            CommandBehavior commandBehavior, int previewLimit);

        public virtual QueryValidation ValidateQuery(DataSource dataSource, Query query, Credentials credentials)
        {
            return ValidateQuery(dataSource, query, credentials, null);
        }

        /// <summary>
        /// Because this is async void, the caller gets control back once Started is raised and the
        /// work is queued, with no task to await. The result arrives only through
        /// ValidateQueryCompleted.
        /// </summary>
        public virtual async void ValidateQueryAsync(DataSource dataSource, IDataSet dataSet, Credentials credentials,
            ISynchronizeInvoke invoker)
        {
            OnValidateQueryStarted(dataSource, dataSet);
            await System.Threading.Tasks.Task.Run(() =>
            {
                QueryValidation result = ValidateQuery(dataSource, dataSet.Query, credentials, invoker);
                OnValidateQueryCompleted(dataSource, dataSet, result);
            });
        }

        /// <summary>
        /// The completed handler later reads the invoker from result.Invoker, so it marshals only
        /// if the implementation stores this argument in the result.
        /// </summary>
        protected abstract QueryValidation ValidateQuery(DataSource dataSource, Query query, Credentials credentials,
            ISynchronizeInvoke invoker);

        private void OnValidateQueryStarted(DataSource dataSource, IDataSet dataSet)
        {
            if (ValidateQueryStarted == null)
                return;
            // Started carries the default QueryValidation because validation has not run yet.
            var args = new ValidateQueryCompletedEventArgs(dataSource, dataSet, default(QueryValidation));
            ValidateQueryStarted(this, args);
        }

        private void OnValidateQueryCompleted(DataSource dataSource, IDataSet dataSet, QueryValidation result)
        {
            if (ValidateQueryCompleted == null)
                return;
            var args = new ValidateQueryCompletedEventArgs(dataSource, dataSet, result);
            // With an invoker, Invoke runs the handlers on that invoker's thread and blocks until
            // they finish. Without one they run on the current thread, which is a thread-pool
            // thread on the async path.
            if (result.Invoker != null)
            {
                result.Invoker.Invoke(ValidateQueryCompleted, new object[] { this, args });
            }
            else
            {
                ValidateQueryCompleted(this, args);
            }
        }

        public abstract ValidateConnectionStringResult ValidateConnectionString(string providerName,
            string connectionString, bool remoteData);

        public event ValidateDataSourceCompletedEventHandler ValidateDataSourceStarted;
        public event ValidateDataSourceCompletedEventHandler ValidateDataSourceCompleted;

        /// <summary>
        /// Passes a null invoker and raises neither data source event, since only the async form
        /// raises them.
        /// </summary>
        public virtual DataSourceValidation ValidateDataSource(DataSource dataSource, Credentials credentials,
            bool checkRemoteData)
        {
            return ValidateDataSource(dataSource, credentials, null, checkRemoteData);
        }

        /// <summary>
        /// Works like ValidateQueryAsync: Started is raised before the work is queued, and
        /// Completed is raised from the pool thread once ValidateDataSource returns, with
        /// checkRemoteData passed through.
        /// </summary>
        public virtual async void ValidateDataSourceAsync(DataSource dataSource, Credentials credentials,
            ISynchronizeInvoke invoker, bool checkRemoteData)
        {
            OnValidateDataSourceStarted(dataSource);
            await System.Threading.Tasks.Task.Run(() =>
            {
                DataSourceValidation result = ValidateDataSource(dataSource, credentials, invoker, checkRemoteData);
                OnValidateDataSourceCompleted(dataSource, result);
            });
        }

        private void OnValidateDataSourceStarted(DataSource dataSource)
        {
            ValidateDataSourceStarted?.Invoke(this, new ValidateDataSourceCompletedEventArgs(dataSource, default(DataSourceValidation)));
        }

        private void OnValidateDataSourceCompleted(DataSource dataSource, DataSourceValidation result)
        {
            if (ValidateDataSourceCompleted == null)
                return;
            var args = new ValidateDataSourceCompletedEventArgs(dataSource, result);
            if (result.Invoker != null)
            {
                if (result.Invoker.InvokeRequired)
                {
                    result.Invoker.Invoke(ValidateDataSourceCompleted, new object[] { this, args });
                }
            }
            else
            {
                ValidateDataSourceCompleted(this, args);
            }
        }

        protected abstract DataSourceValidation ValidateDataSource(DataSource dataSource, Credentials credentials,
            ISynchronizeInvoke invoker, bool checkRemoteData);

        public event GetParametersEventHandler GetParametersStarted;
        public event GetParametersEventHandler GetParametersCompleted;

        /// <summary>
        /// There is no async form here. Both events are raised on the calling thread around the
        /// abstract overload, Started with null parameters and Completed with the collection it
        /// returned.
        /// </summary>
        public virtual ICollection<IDataParameter> GetParameters(DataSource dataSource, IDataSet dataSet,
            Credentials credentials)
        {
            OnGetParametersStarted(dataSource, dataSet);
            ICollection<IDataParameter> result = GetParameters(dataSource, dataSet.Query, credentials);
            OnGetParametersCompleted(dataSource, dataSet, result);

            return result;
        }

        private void OnGetParametersStarted(DataSource dataSource, IDataSet dataSet)
        {
            if (GetParametersStarted == null)
                return;
            var args = new GetParametersEventArgs(dataSource, dataSet, null);
            GetParametersStarted(this, args);
        }

        private void OnGetParametersCompleted(DataSource dataSource, IDataSet dataSet,
            ICollection<IDataParameter> parameters)
        {
            if (GetParametersCompleted == null)
                return;
            var args = new GetParametersEventArgs(dataSource, dataSet, parameters);
            GetParametersCompleted(this, args);
        }

        public abstract ICollection<IDataParameter> GetParameters(DataSource dataSource, Query query,
            Credentials credentials);
    }
}

/*
 * Turns the start and completion events of schema, parameter, query and data source validation
 * requests into UpdateStarted and UpdateStopped notifications. For each data set, it counts
 * overlapping requests under a lock. UpdateStarted is raised only when the count reaches one, and
 * UpdateStopped only when it returns to zero. Data source validation has no data set, so it passes
 * through uncounted, with a null data set. The constructor resolves both services and subscribes,
 * and Dispose unsubscribes once.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DataSourceUpdateMonitor : IDisposable, IUpdateNotifier
    {
        /// <summary>
        /// Guards _updateCounters in IncrementCounter and DecrementCounter.
        /// </summary>
        private readonly object SyncRoot = new object();

        private readonly DataSchemaProvider2 _dataSourceSchemaProvider;
        /// <summary>
        /// Number of unfinished requests per data set. Entries are left at zero instead of being
        /// removed.
        /// </summary>
        private readonly Dictionary<IDataSet, int> _updateCounters = new Dictionary<IDataSet, int>();
        private DataServiceBase _dataSourceManager;
        private bool _isDisposed;

        public event UpdateEventHandler UpdateStarted;
        public event UpdateEventHandler UpdateStopped;

        public DataSourceUpdateMonitor(IServiceProvider serviceProvider)
        {
            if (serviceProvider is null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            // DataServiceBase must be registered, or Initialize throws ArgumentNullException.
            DataServiceBase dataSourceSchemaProvider = ServiceProviderExtensions.GetService<DataServiceBase>(serviceProvider);
            _dataSourceSchemaProvider = ServiceProviderExtensions.GetService<DataSchemaProvider2>(serviceProvider);

            Initialize(dataSourceSchemaProvider);
        }

        private void OnUpdateStarted(DataSource dataSource, IDataSet dataSet)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = UpdateStarted;
            if (!(handler is null))
            {
                var eventArgs = new DataSourceDataSetPair(dataSource, dataSet);
                handler(this, eventArgs);
            }
        }

        private void OnUpdateStopped(DataSource dataSource, IDataSet dataSet)
        {
            var handler = UpdateStopped;
            if (!(handler is null))
            {
                var eventArgs = new DataSourceDataSetPair(dataSource, dataSet);
                handler(this, eventArgs);
            }
        }

        /// <summary> 
        /// Subscribes to the events of the data services.
        /// </summary>
        private void AttachEvents()
        {
            // Returns early before Initialize has set _dataSourceManager, and in that case the
            // schema provider subscriptions are skipped as well.
            if (_dataSourceManager is null)
            {
                return;
            }

            _dataSourceSchemaProvider.GetSchemaStarted += GetSchemaStartedHandler;
            _dataSourceSchemaProvider.GetSchemaCompleted += GetSchemaCompletedHandler;

            _dataSourceManager.GetParametersStarted += GetParametersStartedHandler;
            _dataSourceManager.GetParametersCompleted += GetParametersCompletedHandler;

            _dataSourceManager.ValidateQueryStarted += ValidateQueryStartedHandler;
            _dataSourceManager.ValidateQueryCompleted += ValidateQueryCompletedHandler;

            _dataSourceManager.ValidateDataSourceCompleted += ValidateDataSourceCompletedHandler;
            _dataSourceManager.ValidateDataSourceStarted += ValidateDataSourceStartedHandler;
        }

        /// <summary>
        /// Data source validation bypasses the counters, so each start and each completion raises
        /// its own event.
        /// </summary>
        private void ValidateDataSourceStartedHandler(object sender, DataSourceValidatedEventArgs args)
        {
            if (args is null)
            {
                return;
            }

            OnUpdateStarted(args.DataSource, null);
        }

        private void ValidateDataSourceCompletedHandler(object sender, DataSourceValidatedEventArgs args)
        {
            if (args is null)
            {
                return;
            }

            OnUpdateStopped(args.DataSource, null);
        }

        private void GetSchemaCompletedHandler(object sender, SchemaEventArgs args)
        {
            // Events without a data source or a data set are ignored, which keeps null keys out of
            // the counter dictionary.
            if (args is null || args.DataSource is null || args.DataSet is null)
            {
                return;
            }

            UpdateCompletedHandler(args.DataSource, args.DataSet);
        }

        private void GetSchemaStartedHandler(object sender, SchemaEventArgs args)
        {
            if (args is null || args.DataSource is null || args.DataSet is null)
            {
                return;
            }

            UpdateStartedHandler(args.DataSource, args.DataSet);
        }

        private void GetParametersCompletedHandler(object sender, ParametersEventArgs args)
        {
            if (args is null || args.DataSource is null || args.DataSet is null)
            {
                return;
            }
            UpdateCompletedHandler(args.DataSource, args.DataSet);
        }

        private void ValidateQueryCompletedHandler(object sender, QueryValidatedEventArgs args)
        {
            if (args is null || args.DataSource is null || args.DataSet is null)
            {
                return;
            }

            UpdateCompletedHandler(args.DataSource, args.DataSet);
        }

        private void GetParametersStartedHandler(object sender, ParametersEventArgs args)
        {
            if (args is null || args.DataSource is null || args.DataSet is null)
            {
                return;
            }

            UpdateStartedHandler(args.DataSource, args.DataSet);
        }

        /// <summary>
        /// Raises UpdateStopped only when the last request for the data set finishes. Example: two
        /// schema requests start, taking the count to 1 and then 2, and only the first raises
        /// UpdateStarted. The completions take it to 1 and then 0, and only the second raises
        /// UpdateStopped.
        /// </summary>
        private void UpdateCompletedHandler(DataSource dataSource, IDataSet dataSet)
        {
            if (DecrementCounter(dataSource, dataSet) == 0)
            {
                OnUpdateStopped(dataSource, dataSet);
            }
        }

        private void UpdateStartedHandler(DataSource dataSource, IDataSet dataSet)
        {
            if (IncrementCounter(dataSource, dataSet) == 1)
            {
                OnUpdateStarted(dataSource, dataSet);
            }
        }

        private void ValidateQueryStartedHandler(object sender, QueryValidatedEventArgs args)
        {
            if (args is null || args.DataSource is null || args.DataSet is null)
            {
                return;
            }

            UpdateStartedHandler(args.DataSource, args.DataSet);
        }

        /// <summary>
        /// Counts are keyed by data set alone. A completion for a data set never counted returns 0
        /// without storing anything, so it still raises UpdateStopped.
        /// </summary>
        private int DecrementCounter(DataSource dataSource, IDataSet dataSet)
        {
            lock (SyncRoot)
            {
                int count;
                if (_updateCounters.TryGetValue(dataSet, out count))
                {
                    _updateCounters[dataSet] = --count;
                }
                return count;
            }
        }

        /// <summary>
        /// A data set not yet seen is added with a count of 1. The new count is returned, and
        /// UpdateStartedHandler compares it to 1.
        /// </summary>
        private int IncrementCounter(DataSource dataSource, IDataSet dataSet)
        {
            lock (SyncRoot)
            {
                int count;
                if (_updateCounters.TryGetValue(dataSet, out count))
                {
                    _updateCounters[dataSet] = ++count;
                }
                else
                {
                    _updateCounters.Add(dataSet, ++count);
                }
                return count;
            }
        }

        /// <summary> 
        /// Unsubscribes from the events of the data services.
        /// </summary>
        private void DetachEvents()
        {
            if (_dataSourceManager is null)
            {
                return;
            }

            _dataSourceSchemaProvider.GetSchemaStarted -= GetSchemaStartedHandler;
            _dataSourceSchemaProvider.GetSchemaCompleted -= GetSchemaCompletedHandler;

            _dataSourceManager.GetParametersStarted -= GetParametersStartedHandler;
            _dataSourceManager.GetParametersCompleted -= GetParametersCompletedHandler;

            _dataSourceManager.ValidateQueryStarted -= ValidateQueryStartedHandler;
            _dataSourceManager.ValidateQueryCompleted -= ValidateQueryCompletedHandler;

            _dataSourceManager.ValidateDataSourceCompleted -= ValidateDataSourceCompletedHandler;
            _dataSourceManager.ValidateDataSourceStarted -= ValidateDataSourceStartedHandler;
        }

        /// <summary>
        /// Only the first call detaches; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
            {
                DetachEvents();
            }
            _isDisposed = true;
        }

        private void Initialize(DataServiceBase dataSourceSchemaProvider)
        {
            // Detaching first keeps a repeated Initialize from subscribing twice. On the first
            // call, _dataSourceManager is null, so the detach does nothing.
            DetachEvents();

            _dataSourceManager = dataSourceSchemaProvider ?? throw new ArgumentNullException("dataSourceSchemaProvider");

            // Restarts the counts for the newly attached service.
            _updateCounters.Clear();

            AttachEvents();
        }
    }
}

/*
 * Turns the data source service's paired started and completed notifications for schema retrieval,
 * parameter retrieval and query validation into a single UpdateStarted and UpdateStopped per burst
 * of work on a data set. Started notifications increment a per-data-set counter and completed ones
 * decrement it. Overlapping operations therefore raise UpdateStarted only on the first start and
 * UpdateStopped only when the count returns to zero. Data source validation notifications skip the
 * counter and are forwarded at once with a null data set. Handlers are attached in the constructor
 * and detached by Dispose.
 */
using System;
using System.Collections.Generic;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class SchemaUpdateTracker : IDisposable, IUpdateNotifier
    {
        #region Fields (4)

        /// <summary>
        /// Stays null when the service provider has no IDataSourceService; then nothing is attached
        /// and neither event is ever raised.
        /// </summary>
        private IDataSourceService _dataSourceSchemaProvider;
        private bool _isDisposed;
        private readonly IServiceProvider _serviceProvider;

        public event UpdateEventHandler UpdateStarted;
        public event UpdateEventHandler UpdateStopped;

        private readonly object SyncRoot = new object();

        /// <summary>
        /// Outstanding-operation counts per data set, guarded by SyncRoot; entries stay after
        /// reaching zero and are dropped only when Initialize clears the map.
        /// </summary>
        private readonly Dictionary<PageReportModel.IDataSet, int> _updateCounters = new Dictionary<PageReportModel.IDataSet, int>();


        #endregion Fields

        #region Constructors (1)

        #region Public constructors (1)

        /// <summary>
        /// Resolves IDataSourceService and subscribes right away, holding those subscriptions until
        /// Dispose is called.
        /// </summary>
        public SchemaUpdateTracker(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            _serviceProvider = serviceProvider;
            var provider = _serviceProvider.GetService(typeof(IDataSourceService)) as IDataSourceService;
            Initialize(provider);
        }

        #endregion Public constructors

        #endregion Constructors

        #region Methods (18)

        #region Private methods (16)

        private void OnUpdateStarted(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
        {
            if (UpdateStarted != null)
                UpdateStarted(this, new DataSetUpdateEventArgs(dataSource, dataSet));
        }

        private void OnUpdateStopped(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
        {
            if (this.UpdateStopped != null)
                this.UpdateStopped(this, new DataSetUpdateEventArgs(dataSource, dataSet));
        }

        private void AttachEvents()
        {
            if (_dataSourceSchemaProvider == null)
                return;
            _dataSourceSchemaProvider.GetSchemaStarted += this.GetSchemaStartedHandler;
            _dataSourceSchemaProvider.GetSchemaCompleted += this.GetSchemaCompletedHandler;
            _dataSourceSchemaProvider.GetParametersStarted += this.GetParametersStartedHandler;
            _dataSourceSchemaProvider.GetParametersCompleted += this.GetParametersCompletedHandler;
            _dataSourceSchemaProvider.ValidateQueryStarted += this.ValidateQueryStartedHandler;
            _dataSourceSchemaProvider.ValidateQueryCompleted += this.ValidateQueryCompletedHandler;
            _dataSourceSchemaProvider.ValidateDataSourceCompleted += this.ValidateDataSourceCompletedHandler;
            _dataSourceSchemaProvider.ValidateDataSourceStarted += this.ValidateDataSourceStartedHandler;
        }

        /// <summary>
        /// Forwards data source validation without counting, so every start raises UpdateStarted
        /// even while another is in progress.
        /// </summary>
        private void ValidateDataSourceStartedHandler(object sender, ValidateDataSourceEventArgs arg)
        {
            if (arg != null)
                this.OnUpdateStarted(arg.DataSource, null);
        }

        private void ValidateDataSourceCompletedHandler(object sender, ValidateDataSourceEventArgs arg)
        {
            if (arg != null)
                this.OnUpdateStopped(arg.DataSource, null);
        }

        /// <summary>
        /// Notifications missing the data source or data set are ignored, so they change no counter
        /// and raise no event.
        /// </summary>
        private void GetSchemaCompletedHandler(object sender, GetSchemaEventArgs arg)
        {
            if (arg == null || arg.DataSource == null || arg.DataSet == null)
                return;
            this.UpdateCompletedHandler(arg.DataSource, arg.DataSet);
        }

        private void GetSchemaStartedHandler(object sender, GetSchemaEventArgs arg)
        {
            if (arg == null || arg.DataSource == null || arg.DataSet == null)
                return;
            this.UpdateStartedHandler(arg.DataSource, arg.DataSet);
        }

        private void GetParametersCompletedHandler(object sender, GetParametersEventArgs arg)
        {
            if (arg == null || arg.DataSource == null || arg.DataSet == null)
                return;
            this.UpdateCompletedHandler(arg.DataSource, arg.DataSet);
        }

        private void ValidateQueryCompletedHandler(object sender, ValidateQueryEventArgs arg)
        {
            if (arg == null || arg.DataSource == null || arg.DataSet == null)
                return;
            this.UpdateCompletedHandler(arg.DataSource, arg.DataSet);
        }

        private void GetParametersStartedHandler(object sender, GetParametersEventArgs arg)
        {
            if (arg == null || arg.DataSource == null || arg.DataSet == null)
                return;
            this.UpdateStartedHandler(arg.DataSource, arg.DataSet);
        }

        /// <summary>
        /// Raises UpdateStopped only on the step to zero: after two starts on one data set (counts
        /// 1 and 2), only the second completion, taking 1 to 0, raises it.
        /// </summary>
        private void UpdateCompletedHandler(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
        {
            var count = this.DecrementCounter(dataSource, dataSet);
            if (count == 0)
                this.OnUpdateStopped(dataSource, dataSet);
        }

        /// <summary>
        /// Raises UpdateStarted only when the count becomes 1, that is, on the first outstanding
        /// operation.
        /// </summary>
        private void UpdateStartedHandler(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
        {
            var count = this.IncrementCounter(dataSource, dataSet);
            if (count == 1)
                this.OnUpdateStarted(dataSource, dataSet);
        }

        private void ValidateQueryStartedHandler(object sender, ValidateQueryEventArgs arg)
        {
            if (arg == null || arg.DataSource == null || arg.DataSet == null)
                return;
            this.UpdateStartedHandler(arg.DataSource, arg.DataSet);
        }

        /// <summary>
        /// A data set with no entry leaves counter at TryGetValue's default of 0 and stores
        /// nothing, so an unmatched completion returns 0 and still raises UpdateStopped.
        /// </summary>
        private int DecrementCounter(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
        {
            lock (SyncRoot)
            {
                int counter;
                if (_updateCounters.TryGetValue(dataSet, out counter))
                    _updateCounters[dataSet] = --counter;
                return counter;
            }
        }

        /// <summary>
        /// A missing entry starts from TryGetValue's default of 0 and is stored as 1; the event
        /// that depends on the result is raised after the lock is released.
        /// </summary>
        private int IncrementCounter(PageReportModel.DataSource dataSource, PageReportModel.IDataSet dataSet)
        {
            lock (SyncRoot)
            {
                int counter;
                if(_updateCounters.TryGetValue(dataSet, out counter))
                    _updateCounters[dataSet] = ++counter;
                else
                    _updateCounters.Add(dataSet, ++counter);
                return counter;
            }
        }

        /// <summary>
        /// Removes the same eight handlers AttachEvents adds, so a provider switch or Dispose
        /// leaves none of them subscribed.
        /// </summary>
        private void DetachEvents()
        {
            if (_dataSourceSchemaProvider == null)
                return;
            _dataSourceSchemaProvider.GetSchemaStarted -= this.GetSchemaStartedHandler;
            _dataSourceSchemaProvider.GetSchemaCompleted -= this.GetSchemaCompletedHandler;
            _dataSourceSchemaProvider.GetParametersStarted -= this.GetParametersStartedHandler;
            _dataSourceSchemaProvider.GetParametersCompleted -= this.GetParametersCompletedHandler;
            _dataSourceSchemaProvider.ValidateQueryStarted -= this.ValidateQueryStartedHandler;
            _dataSourceSchemaProvider.ValidateQueryCompleted -= this.ValidateQueryCompletedHandler;
            _dataSourceSchemaProvider.ValidateDataSourceCompleted -= this.ValidateDataSourceCompletedHandler;
            _dataSourceSchemaProvider.ValidateDataSourceStarted -= this.ValidateDataSourceStartedHandler;
        }

        #endregion Private methods

        #region Public methods (2)

        /// <summary>
        /// Detaches only on the first call; later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_isDisposed)
                this.DetachEvents();
            _isDisposed = true;
        }

        /// <summary>
        /// Detaches from any previous provider first and resets the counters, which belong to that
        /// provider's operations; a null provider keeps the old reference but leaves it detached.
        /// </summary>
        private void Initialize(IDataSourceService dataSourceSchemaProvider)
        {
            this.DetachEvents();
            if (dataSourceSchemaProvider == null)
                return;
            _dataSourceSchemaProvider = dataSourceSchemaProvider;
            _updateCounters.Clear();
            this.AttachEvents();
        }
#endregion Public methods

        #endregion Methods
    }
}

using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    /// <summary>
    /// Base DataSetPage that does handle updating schema in the Query Designer
    /// </summary>
    internal class DataSetBasePageWithSchemaUpdate : DataSetBasePage
    {
        private readonly DataSourceSchemaUpdateService _dataSourceSchemaUpdateService;

        /// <summary>
        /// Constructs page
        /// </summary>
        /// <param name="serviceProvider">Services provider object.</param>
        /// <param name="dataSet">Data set to which this page corresponds.</param>
        /// <param name="panelName">Panel name.</param>
        protected DataSetBasePageWithSchemaUpdate(IServiceProvider serviceProvider, IDataSet dataSet, string panelName)
            : base(serviceProvider, dataSet, panelName)
        {
            // Schema updates are optional; without the service the page simply never receives
            // start/stop notifications.
            _dataSourceSchemaUpdateService = serviceProvider.GetService(typeof(DataSourceSchemaUpdateService)) as DataSourceSchemaUpdateService;
            if (_dataSourceSchemaUpdateService is null)
            {
                return;
            }
            AttachSchemaUpdateEvents();
        }

        /// <summary>
        /// Dispose instance of this page
        /// </summary>
        /// <param name="disposing">Has value "true" if called by Dispose(), has value "false" if called by finalizer</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing keeps the service from holding this page alive and from calling
                // into a disposed page.
                DetachSchemaUpdateEvents();
            }
            base.Dispose(disposing);
        }

        private void AttachSchemaUpdateEvents()
        {
            if (_dataSourceSchemaUpdateService is null)
            {
                return;
            }
            _dataSourceSchemaUpdateService.UpdateStarted += UpdateStarted;
            _dataSourceSchemaUpdateService.UpdateStopped += UpdateStopped;
        }

        private void UpdateStopped(object sender, DataSourceDataSetPair args)
        {
            // Events may arrive on a worker thread; BeginInvoke needs a created handle, so events
            // before handle creation or during disposal are dropped.
            if (!IsHandleCreated || Disposing)
            {
                return;
            }

            // Marshals to the UI thread asynchronously so the service is not blocked by the page.
            BeginInvoke((MethodInvoker)(() =>
            {
                OnUpdateStopped();
            }));
        }

        private void UpdateStarted(object sender, DataSourceDataSetPair args)
        {
            if (!IsHandleCreated || Disposing)
            {
                return;
            }

            // Started and stopped callbacks are queued in arrival order on the UI thread.
            BeginInvoke((MethodInvoker)(() =>
            {
                OnUpdateStarted();
            }));
        }

        /// <summary>
        /// Called when this page starts update a schema in query designer
        /// </summary>
        protected virtual void OnUpdateStarted()
        {
        }

        /// <summary>
        /// Called when this page stops update a schema in query designer
        /// </summary>
        protected virtual void OnUpdateStopped()
        {
        }

        private void DetachSchemaUpdateEvents()
        {
            // Matches the guard in the attach path, since the service may be absent.
            if (_dataSourceSchemaUpdateService is null)
            {
                return;
            }
            _dataSourceSchemaUpdateService.UpdateStarted -= UpdateStarted;
            _dataSourceSchemaUpdateService.UpdateStopped -= UpdateStopped;
        }
    }
}

/*
 * Supplies the shared base for data source smart panel pages. It holds the edited data source,
 * lazily finds the report through the designer host, and exposes the schema and user message
 * services. While the schema update service reports an update in progress, the page is disabled.
 * With a handle, the change is queued onto the control's thread through BeginInvoke; before a
 * handle exists, it is stored in _enabled and applied when the handle is created. Dispose detaches
 * these handlers once.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class DataSourcePageBase : DesignerActionPage
    {
        private readonly PageReportModel.DataSource _dataSource;
        private Report _report;
        private PropertyDescriptor _propertyDescriptor;
        private readonly SchemaProvider _dataSourceSchemaProvider;
        private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider _userMessageProvider;
        private readonly DataSourceSchemaUpdateService _dataSourceSchemaUpdateService;
        /// <summary>
        /// Guards against a repeated Dispose detaching handlers twice or clearing fields again.
        /// </summary>
        private bool _isDisposed;
        private EventHandler _handleCreatedAction;
        /// <summary>
        /// Holds the enabled state requested before a handle existed; it defaults to true.
        /// </summary>
        private bool _enabled = true;

        public DataSourcePageBase(IServiceProvider provider, PageReportModel.DataSource dataSource, string pageId)
            : base(provider, pageId)
        {
            // Throws before any service lookup, so a page never exists without a data source.
            if(dataSource == null)
            {
                throw new ArgumentNullException(nameof(dataSource));
            }
            // Each service may be missing; the as-casts then give null, and a missing update
            // service simply means no update events are subscribed.
            _dataSourceSchemaProvider = provider.GetService(typeof(SchemaProvider)) as SchemaProvider;
            _userMessageProvider = ServiceProvider.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider;
            _dataSourceSchemaUpdateService = ServiceProvider.GetService(typeof(DataSourceSchemaUpdateService)) as DataSourceSchemaUpdateService;
            _dataSource = dataSource;
            // Kept in a field so DetachSchemaUpdateEvents can remove this exact delegate.
            _handleCreatedAction = (_, __) =>
            {
                Enabled = _enabled;
            };
            HandleCreated += _handleCreatedAction;
            AttachSchemaUpdateEvents();
        }

        private void AttachSchemaUpdateEvents()
        {
            if (_dataSourceSchemaUpdateService == null)
            {
                return;
            }
            _dataSourceSchemaUpdateService.UpdateStarted += UpdateStartedHandler;
            _dataSourceSchemaUpdateService.UpdateStopped += UpdateStoppedHandler;
        }

        private void DetachSchemaUpdateEvents()
        {
            HandleCreated -= _handleCreatedAction;
            if (_dataSourceSchemaUpdateService == null)
            {
                return;
            }
            _dataSourceSchemaUpdateService.UpdateStarted -= UpdateStartedHandler;
            _dataSourceSchemaUpdateService.UpdateStopped -= UpdateStoppedHandler;
        }

        private void UpdateStoppedHandler(object sender, DataSourceUpdateEventArgs eventArgs)
        {
            // BeginInvoke needs a created handle and runs the call on the thread that owns it.
            // Without a handle the state is stored instead. For example, a start reported before
            // the handle exists stores false, HandleCreated then disables the page, and a later
            // stop re-enables it through BeginInvoke.
            if (!Disposing && IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    SchemaUpdateStopped();
                }));
            }
            else
            {
                _enabled = true;
            }
        }

        /// <summary>
        /// Virtual, so a derived page can change what happens when an update starts.
        /// </summary>
        protected virtual void SchemaUpdateStarted()
        {
            this.Enabled = false;
        }

        private void UpdateStartedHandler(object sender, DataSourceUpdateEventArgs eventArgs)
        {
            if (!Disposing && IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    SchemaUpdateStarted();
                }));
            }
            else
            {
                _enabled = false;
            }
        }

        protected virtual void SchemaUpdateStopped()
        {
            this.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // Runs only on the first call, whether or not disposing is true, so update events
                // never reach a disposed page.
                DetachSchemaUpdateEvents();
                _report = null;
                _propertyDescriptor = null;
                _isDisposed = true;
            }
            base.Dispose(disposing);
        }

        public PageReportModel.DataSource DataSource => _dataSource;

        /// <summary>
        /// Copies the name, connection string, provider, transaction, integrated security, prompt
        /// and shared reference into a new DataSource. Members not listed keep the new object's
        /// defaults.
        /// </summary>
        public PageReportModel.DataSource GetDataSourceClone()
        {
            var dataSource = new PageReportModel.DataSource();
            dataSource.Name = DataSource.Name;
            dataSource.ConnectionProperties.ConnectString = DataSource.ConnectionProperties.ConnectString;
            dataSource.ConnectionProperties.DataProvider = DataSource.ConnectionProperties.DataProvider;
            dataSource.Transaction = DataSource.Transaction;
            dataSource.ConnectionProperties.IntegratedSecurity = DataSource.ConnectionProperties.IntegratedSecurity;
            dataSource.ConnectionProperties.Prompt = DataSource.ConnectionProperties.Prompt;
            dataSource.DataSourceReference = DataSource.DataSourceReference;
            return dataSource;
        }

        /// <summary>
        /// Returns a report object.
        /// </summary>
        public Report Report
        {
            get
            {
                // Cached once it is non-null; a null result is looked up again on the next access.
                if (_report == null)
                {
                    _report = GetReport();
                }
                return _report;
            }
        }

        /// <summary>
        /// Returns the descriptor of the report's DataSources property.
        /// </summary>
        public PropertyDescriptor DataSourcesDescriptor
        {
            get
            {
                if (_propertyDescriptor == null)
                {
                    // Resolved once through TypeDescriptor and cached.
                    _propertyDescriptor = TypeDescriptor.GetProperties(typeof(Report))[nameof(Report.DataSources)];
                }
                return _propertyDescriptor;
            }
        }

        public SchemaProvider DataSchemaProvider
        {
            get
            {
                return _dataSourceSchemaProvider;
            }
        }

        public global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.IUserMessageProvider UserMessageProvier
        {
            get
            {
                return _userMessageProvider;
            }
        }

        private Report GetReport()
        {
            // Returns null when no designer host is registered or when its root component is not a
            // PageReport.
            var idh = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (idh == null)
                return null;

            var report = idh.RootComponent as PageReport;
            if (report == null)
                return null;

            return report.Report;
        }
    }
}

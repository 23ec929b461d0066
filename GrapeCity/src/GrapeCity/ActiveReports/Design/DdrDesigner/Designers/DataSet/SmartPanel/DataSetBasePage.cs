/*
 * Base classes for the pages of the data set smart panel wizard. DataSetBasePage checks the data
 * set and obtains its DataSetDesigner through DataSetWizard, throwing if either is missing. It
 * also fetches the user message service and stacks its child controls vertically. Subclasses can
 * reach sibling pages of the same wizard group. DataSetBasePageWithSchemaUpdate also listens for
 * schema update start and stop events from DataSourceSchemaUpdateService and forwards them to
 * overridable hooks on the page's UI thread. It unsubscribes when disposed.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using global::System;
    using global::System.Linq;
    using global::System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using GrapeCity.ActiveReports.PageReportModel;
    using global::GrapeCity.ActiveReports.Design.Win.Internal;

    internal class DataSetBasePage : DesignerActionPage
    {
        private readonly DataSetDesigner _designer;
        private readonly IDataSet _dataSet;
        private readonly IUserMessageProvider _userMessageProvider;

        protected DataSetBasePage(IServiceProvider serviceProvider, IDataSet dataSet, string title) : base(serviceProvider, title)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException(nameof(dataSet));
            }

            _dataSet = dataSet;
            _designer = DataSetWizard.EnsureDataSetDesigner(serviceProvider, dataSet);
            if (_designer == null)
            {
                throw new InvalidOperationException("Can't get IDesigner for data set smart panel");
            }
            // Can be null when no IUserMessageProvider is registered, so users of
            // UserMessageProvider must allow for that.
            _userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            var stackLayout = new StackLayoutManager(this, serviceProvider);
            stackLayout.Direction = StackLayoutDirection.Vertical;
            ComponentsToDispose.Add(stackLayout);
        }

        protected DatasetFieldsListPage FieldsPage => GetPage<DatasetFieldsListPage>();

        protected DataSetParametersPage ParametersPage => GetPage<DataSetParametersPage>();

        private T GetPage<T>() where T : DataSetBasePage
        {
            // Scans every step of the current step's group for the first page of type T and
            // returns null if none matches; Cast throws if any step is not a WizardStep.
            return Step.Group.Steps.Cast<WizardStep>().Select(a => a.Page).FirstOrDefault(a => a is T) as T;
        }

        protected DataSetDesigner Designer => _designer;
        protected IDataSet DataSet => _dataSet;
        protected IUserMessageProvider UserMessageProvider => _userMessageProvider;
    }

    internal class DataSetBasePageWithSchemaUpdate : DataSetBasePage
    {
        private readonly DataSourceSchemaUpdateService _dataSourceSchemaUpdateService;
        protected DataSetBasePageWithSchemaUpdate(IServiceProvider serviceProvider, IDataSet dataSet, string title) : base(serviceProvider, dataSet, title)
        {
            // If the service is absent, the page never subscribes, and DetachSchemaUpdateEvents
            // later does nothing.
            _dataSourceSchemaUpdateService = serviceProvider.GetService(typeof(DataSourceSchemaUpdateService)) as DataSourceSchemaUpdateService;
            if (_dataSourceSchemaUpdateService == null)
            {
                return;
            }
            AttachSchemaUpdateEvents();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DetachSchemaUpdateEvents();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Default hooks do nothing; they run through BeginInvoke on the thread that owns the
        /// page's handle.
        /// </summary>
        protected virtual void OnUpdateStarted()
        {
        }

        protected virtual void OnUpdateStopped()
        {
        }

        private void AttachSchemaUpdateEvents()
        {
            if (_dataSourceSchemaUpdateService == null)
            {
                return;
            }
            _dataSourceSchemaUpdateService.UpdateStarted += new SchemaUpdateEventHandler(UpdateStarted);
            _dataSourceSchemaUpdateService.UpdateStopped += new SchemaUpdateEventHandler(UpdateStopped);
        }

        private void UpdateStopped(object sender, DataSourceUpdateEventArgs args)
        {
            if (!Disposing)
            {
                // BeginInvoke needs a created handle, so events that arrive before the handle
                // exists or while disposing are dropped, and the hook is posted rather than run
                // inline.
                if (IsHandleCreated)
                {
                    BeginInvoke((MethodInvoker) delegate
                    {
                        OnUpdateStopped();
                    });
                }
            }
        }

        private void UpdateStarted(object sender, DataSourceUpdateEventArgs args)
        {
            if (!Disposing)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke((MethodInvoker) delegate
                    {
                        OnUpdateStarted();
                    });
                }
            }
        }

        private void DetachSchemaUpdateEvents()
        {
            if (_dataSourceSchemaUpdateService == null)
            {
                return;
            }
            // Removal with a new delegate works because delegates compare equal by target and
            // method, matching the ones added in AttachSchemaUpdateEvents.
            _dataSourceSchemaUpdateService.UpdateStarted -= new SchemaUpdateEventHandler(UpdateStarted);
            _dataSourceSchemaUpdateService.UpdateStopped -= new SchemaUpdateEventHandler(UpdateStopped);
        }
    }
}

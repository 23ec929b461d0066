namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Base for work run on a background thread whose completion is reported through ResultReady,
    /// marshalled to the owner control's thread when possible; errors are kept for handlers to
    /// check.
    /// </summary>
    internal abstract class BackgroundTaskBase : IDisposable
    {
        private bool _aborted;
        private Exception _storedException;
        private EventHandler _resultReady;
        private readonly Control _owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundTaskBase"/> class.
        /// </summary>
        /// <param name="owner">Control that will be used for handling results ready event.</param>
        public BackgroundTaskBase(Control owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets a value indicating whether task was aborted or not.
        /// </summary>
        public bool IsAborted => _aborted;

        /// <summary>
        /// Disposing only sets the abort flag; it does not stop the running thread, it just
        /// suppresses later ResultReady notifications.
        /// </summary>
        void IDisposable.Dispose()
        {
            _aborted = true;
        }

        /// <summary>
        /// Event fires when task process finishes.
        /// </summary>
        public event EventHandler ResultReady
        {
            add
            {
                // Lock-free add: combine onto a snapshot and publish only if the field still holds
                // that snapshot, retrying when another thread changed it in between.
                var handler = _resultReady;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _resultReady, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                // Same compare-and-swap loop as add, so concurrent subscribe and unsubscribe never
                // lose a handler.
                var handler = _resultReady;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _resultReady, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Thread procedure. Derived classes should override it and distinguish <see cref="ResultReady"/> event handlers invocation.
        /// If background task finishes before control/form is closed, <see cref="ResultReady"/> event invoked in thread-safe manner.
        /// </summary>
        public virtual void ThreadProc()
        {
            // Marshals onto the owner's UI thread only when called off it and the owner still
            // lives; otherwise handlers run directly on the calling thread, including when the
            // owner is null or already disposed.
            if (_owner != null && _owner.InvokeRequired && !_owner.IsDisposed)
            {
                if (!_aborted)
                {
                    _owner.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        // The owner can be disposed between BeginInvoke and execution of the
                        // queued delegate, so disposal is checked again on the UI thread before
                        // handlers run.
                        if (!_owner.IsDisposed)
                        {
                            if (_resultReady != null)
                            {
                                // Abort may be called after the delegate was queued; rechecking
                                // here drops results for a task cancelled while waiting in the
                                // message queue.
                                if (!_aborted)
                                {
                                    // Handler exceptions are swallowed so a failing subscriber
                                    // cannot surface on the UI message loop or on the background
                                    // thread.
                                    try
                                    {
                                        _resultReady(this, null);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }));
                }
            }
            else
            {
                // Reached on the owner's own thread, with no owner, or with a disposed owner; the
                // abort flag is still honoured.
                if (_resultReady != null && !_aborted)
                {
                    try
                    {
                        _resultReady(this, null);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Set cancel flag. Should be checked inside procedure or inside handlers.
        /// </summary>
        public void Abort()
        {
            // Cooperative cancellation only: the flag blocks notification but the work itself
            // keeps running unless it checks IsAborted.
            _aborted = true;
        }

        /// <summary>
        /// Stores an exception that can be thrown within background thread. Thrown exception will be available to check from <see cref="ResultReady"/> event handler.
        /// </summary>
        /// <param name="e">Exception to pass.</param>
        public void SetException(Exception e)
        {
            // Handlers are invoked here directly on the calling thread, so they may run off the UI
            // thread; FieldLoadTask and CredentialsLoadTask then call base.ThreadProc, so
            // subscribers can be notified twice for one failure.
            _storedException = e;
            try
            {
                // Exceptions from handlers are discarded so storing the error cannot throw out of
                // a catch block in a derived ThreadProc.
                _resultReady?.Invoke(this, null);
            }
            catch { }
        }

        /// <summary>
        /// Returns a flag value indicating whether background task has stored an exception.
        /// </summary>
        public bool HasException() => _storedException != null;

        /// <summary>
        /// Returns an exception thrown inside background task.
        /// </summary>
        public Exception GetException() => _storedException;
    }

    /// <summary>
    /// Loads field nodes off the UI thread and exposes them through Fields once ResultReady fires.
    /// </summary>
    internal class FieldLoadTask : BackgroundTaskBase
    {
        private readonly Func<List<FieldNode>> _getFields;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldLoadTask"/> class.
        /// </summary>
        /// <param name="owner">Control that will be used for handling results ready event.</param>
        /// <param name="getFields">Function that loads the fields.</param>
        public FieldLoadTask(Control owner, Func<List<FieldNode>> getFields) : base(owner)
        {
            _getFields = getFields;
        }

        public List<FieldNode> Fields { get; private set; }

        public override void ThreadProc()
        {
            try
            {
                // Background thread.
                Fields = _getFields();
            }
            catch (Exception e)
            {
                SetException(e);
            }
            finally
            {
                // In finally so completion is reported on success and failure alike.
                base.ThreadProc();
            }
        }
    }

    /// <summary>
    /// Runs a credentials action off the UI thread; results live wherever the action stores them,
    /// this task only reports completion or the error.
    /// </summary>
    internal class CredentialsLoadTask : BackgroundTaskBase
    {
        private readonly Action _getCredentials;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsLoadTask"/> class.
        /// </summary>
        /// <param name="owner">Control that will be used for handling results ready event.</param>
        /// <param name="getCredentials">Action that obtains the credentials.</param>
        public CredentialsLoadTask(Control owner, Action getCredentials) : base(owner)
        {
            _getCredentials = getCredentials;
        }

        public override void ThreadProc()
        {
            try
            {
                // Background thread.
                _getCredentials();
            }
            catch (Exception e)
            {
                SetException(e);
            }
            finally
            {
                // In finally so handlers are notified whether or not the action threw.
                base.ThreadProc();
            }
        }
    }

    internal class DesignerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public DesignerException(string message) : base(message)
        {
        }
    }

    internal class ReportExplorer2 : ReportExplorerPresenter
    {
        public ReportExplorer2(Control owner, CredentialsService credentialsService, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.IUIThreadInvokerFactory factory) : base(owner, credentialsService, factory)
        {
        }

        protected override System.Drawing.Image CmdReportImage => nodeReport;

        protected override System.Drawing.Image CmdDetailImage => nodeBody;

        protected override System.Drawing.Image CmdPageHeaderImage => nodePageHeader;

        protected override System.Drawing.Image CmdPageFooterImage => nodePageFooter;

        protected override System.Drawing.Image CmdControlImage => nodeControl;

        protected override System.Drawing.Image CmdFieldsImage => nodeFields;

        protected override System.Drawing.Image CmdBoundFieldsImage => nodeBoundFields;

        protected override System.Drawing.Image CmdCalculatedFieldsImage => nodeCalculatedFields;

        protected override System.Drawing.Image CmdBoundFieldImage => nodeBoundField;

        protected override System.Drawing.Image CmdCalculatedFieldImage => nodeCalculatedField;

        protected override System.Drawing.Image CmdParametersImage => nodeParameter;

        protected override System.Drawing.Image CmdPropertiesImage => nodeProperties;

        protected override System.Drawing.Image CmdXmlAttributeImage => nodeXmlAttribute;

        protected override System.Drawing.Image CmdXmlNodeImage => nodeXmlNode;

        protected override System.Drawing.Image CmdXmlArrowImage => nodeXmlArrow;

        /// <summary>
        /// Static bitmaps are shared by every explorer instance, so callers must not dispose the
        /// images returned by the Cmd*Image properties.
        /// </summary>
        private static System.Drawing.Bitmap nodeReport = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeReport;
        private static System.Drawing.Bitmap nodeBody = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeBody;
        private static System.Drawing.Bitmap nodePageHeader = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodePageHeader;
        private static System.Drawing.Bitmap nodePageFooter = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodePageFooter;
        private static System.Drawing.Bitmap nodeControl = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeControl;
        private static System.Drawing.Bitmap nodeFields = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeFields;
        private static System.Drawing.Bitmap nodeBoundFields = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeBoundFields;
        private static System.Drawing.Bitmap nodeCalculatedFields = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeCalculatedFields;
        private static System.Drawing.Bitmap nodeBoundField = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeBoundField;
        private static System.Drawing.Bitmap nodeCalculatedField = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeCalculatedField;
        private static System.Drawing.Bitmap nodeParameter = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeParameter;
        private static System.Drawing.Bitmap nodeProperties = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeProperties;
        private static System.Drawing.Bitmap nodeXmlAttribute = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeXmlAttribute;
        private static System.Drawing.Bitmap nodeXmlNode = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeXmlNode;
        private static System.Drawing.Bitmap nodeXmlArrow = GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeXmlArrow;

        /// <summary>
        /// Method to add a new <see cref="GrapeCity.ActiveReports.SectionReportModel.Parameter"/>
        /// </summary>
        public void AddNewParameter() => InsertItem(Roots.FirstOrDefault(item => ReportExplorerPresenter.RootTag.Parameters.Equals(item.Tag)));

        /// <summary>
        /// Method to add a new calculated field.
        /// </summary>
        public void AddNewCalculatedField() => InsertItem(
            Roots.FirstOrDefault(item => ReportExplorerPresenter.RootTag.Fields.Equals(item.Tag)).Children.FirstOrDefault(item =>
                ReportExplorerPresenter.RootTag.CalculatedFields.Equals(item.Tag)));

        /// <summary>
        /// Checks if <paramref name="item"/> can be deleted.
        /// </summary>
        /// <param name="item"><see cref="ExplorerItem" /> to check.</param>
        /// <returns>Whether the explorer item can be deleted.</returns>
        public bool CanDelete(ExplorerItem item)
        {
            // If the item is a control, a parameter (when parameters are enabled) or a calculated field...
            if (ReflectionHelper.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.ARControl)) ||
                (ReflectionHelper.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter))
                    && EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters)
                 || ReflectionHelper.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.Data.Field))
                    && Roots.FirstOrDefault(root => ReportExplorerPresenter.RootTag.Fields.Equals(root.Tag)).Children
                        .FirstOrDefault(root => ReportExplorerPresenter.RootTag.CalculatedFields.Equals(root.Tag)).Children.Contains(item)))
                return true;

            // Report, section, bound field and group nodes fall through here, as do parameters
            // when the Parameters node is disabled.
            return false;
        }

        /// <summary>
        /// Exposes base <see cref="ReportExplorerPresenter.DeleteItem(ExplorerItem)"/>.
        /// </summary>
        /// <param name="item">Item to be deleted.</param>
        internal new void DeleteItem(ExplorerItem item) => base.DeleteItem(item);
    }
}

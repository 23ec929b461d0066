namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;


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

        /// <summary>
        /// The task holds no resources of its own (the base's Dispose calls this).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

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

        /// <summary>
        /// The task holds no resources of its own (the base's Dispose calls this).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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

}

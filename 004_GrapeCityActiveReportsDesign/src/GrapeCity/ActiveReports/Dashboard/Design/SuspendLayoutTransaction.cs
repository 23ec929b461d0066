using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    /// <summary>
    /// Represents an object that temporaryly disables layout for the specified control.
    /// </summary>
    internal sealed class SuspendLayoutTransaction : IDisposable
    {
        private readonly Control _controlToSuspend;
        /// <summary>
        /// When true, disposing forces a layout pass immediately; otherwise pending layout waits
        /// for the next trigger.
        /// </summary>
        private readonly bool _performLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuspendLayoutTransaction"/> class.
        /// </summary>
        /// <param name="controlToSuspend">
        /// The control to suspend.
        /// </param>
        public SuspendLayoutTransaction(Control controlToSuspend) : this(controlToSuspend, performLayout: false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SuspendLayoutTransaction"/> class
        /// and specifies whether to perform a layout when the transaction is disposed.
        /// </summary>
        /// <param name="controlToSuspend">
        /// The control to suspend.
        /// </param>
        /// <param name="performLayout">
        /// Indicates whether to perform layout for <paramref name="controlToSuspend"/>
        /// after the transaction is disposed.
        /// </param>
        public SuspendLayoutTransaction(Control controlToSuspend, bool performLayout)
        {
            _controlToSuspend = controlToSuspend;
            // A null control is accepted; then neither suspending nor resuming happens.
            _controlToSuspend?.SuspendLayout();
            _performLayout = performLayout;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Each instance resumes exactly once per dispose, so disposing twice would unbalance
            // the suspend count; use it only in a using block.
            _controlToSuspend?.ResumeLayout(_performLayout);
        }
    }
}

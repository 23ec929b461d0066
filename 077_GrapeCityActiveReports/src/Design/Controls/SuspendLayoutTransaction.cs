/*
 * Wraps SuspendLayout and ResumeLayout in an IDisposable so a using block restores layout even
 * when an exception is thrown. A null control makes both steps no-ops. The stored flag decides
 * whether resuming runs a layout pass immediately.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class SuspendLayoutTransaction : IDisposable
    {
        private readonly Control _controlToSuspend;
        private readonly bool _performLayout;

        /// <summary>
        /// Returns a transaction whose resume does not force a layout pass.
        /// </summary>
        public static IDisposable Create(Control controlToSuspend)
        {
            return new SuspendLayoutTransaction(controlToSuspend);
        }

        public SuspendLayoutTransaction(Control controlToSuspend) : this(controlToSuspend, false)
        {
        }

        public SuspendLayoutTransaction(Control controlToSuspend, bool performLayout)
        {
            _controlToSuspend = controlToSuspend;
            if (_controlToSuspend != null)
            {
                _controlToSuspend.SuspendLayout();
            }

            _performLayout = performLayout;
        }

        public void Dispose()
        {
            if (_controlToSuspend != null)
            {
                _controlToSuspend.ResumeLayout(_performLayout);
            }
        }
    }
}

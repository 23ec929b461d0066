/*
 * Pairs a SuspendLayout call at construction with a ResumeLayout call at Dispose, so a using block
 * brackets a batch of layout changes. The performLayout flag chooses whether ResumeLayout also
 * runs an immediate layout pass, and a null control turns both steps into no-ops.
 */
using System;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class SuspendLayoutTransaction : IDisposable
    {
        private readonly Control _controlToSuspend;
        private readonly bool _performLayout;
        public static IDisposable Create(Control control)
        {
            return new SuspendLayoutTransaction(control);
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

/*
 * Suspends layout on a control for the lifetime of a using block: the constructor calls
 * SuspendLayout and Dispose calls ResumeLayout, running pending layout only when asked. A null
 * control makes both steps do nothing.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class LayoutSuspender : IDisposable
    {
        #region Fields
        private readonly Control _controlToSuspend;
        private readonly bool _performLayout;

        #endregion

        #region Constructors

        public LayoutSuspender(Control ctrlToSuspend)
            : this(ctrlToSuspend, false)
        {
        }

        /// <summary>
        /// Passing true makes Dispose call ResumeLayout(true), so pending layout requests run right
        /// away; the one-argument constructor passes false.
        /// </summary>
        public LayoutSuspender(Control ctrlToSuspend, bool layout)
        {
            _controlToSuspend = ctrlToSuspend;
            if (_controlToSuspend != null)
            {
                _controlToSuspend.SuspendLayout();
            }
            _performLayout = layout;
        }
        #endregion

        #region IDisposable Members
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        public void Dispose()
        {
            if (_controlToSuspend != null)
            {
                _controlToSuspend.ResumeLayout(_performLayout);
            }
        }

        #endregion
    }
}

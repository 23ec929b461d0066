/*
 * A tab control that, outside design mode, answers window message 4904 with 1 instead of passing
 * it to the default handling.
 */
namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using System;
    using System.Windows.Forms;

    internal class TabSwitchControl : TabControl
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 4904 && !this.DesignMode)
            {
                m.Result = new IntPtr(1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}

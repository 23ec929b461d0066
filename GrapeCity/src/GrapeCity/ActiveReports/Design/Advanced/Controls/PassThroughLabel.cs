using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// The title bar's caption label: transparent to mouse hit testing, so a click or drag on the
    /// caption goes to the title bar underneath (written from its callers, TitleBarLabel and 078's
    /// TitleBarLabelControl, after 078's PassThroughPanel).
    /// </summary>
    internal class PassThroughLabel : Label
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x84) // WM_NCHITTEST
            {
                m.Result = new System.IntPtr(-1); // HTTRANSPARENT
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}

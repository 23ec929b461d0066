using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    /// <summary>
    /// Panel that is transparent to mouse hit testing:
    /// mouse messages are passed through to the window underneath.
    /// </summary>
    internal class PassThroughPanel : Panel
    {
        protected override void WndProc(ref Message m)
        {
            // Answering HTTRANSPARENT to every hit test makes Windows send mouse input to the
            // window below. All other messages are handled normally.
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

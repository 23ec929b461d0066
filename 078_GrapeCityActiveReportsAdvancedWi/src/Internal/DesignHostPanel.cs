/*
 * Panel whose WndProc answers window message 132 itself with a result of -1 and passes every other
 * message to the base Panel.
 */
using System.Windows.Forms;

#nullable disable
namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
  internal class DesignHostPanel : Panel
  {
    protected override void WndProc(ref Message m)
    {
      if (m.Msg == 132)
        m.Result = new System.IntPtr(-1);
      else
        base.WndProc(ref m);
    }
  }
}

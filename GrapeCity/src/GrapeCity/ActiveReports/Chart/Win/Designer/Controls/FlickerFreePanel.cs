/*
 * Panel that does all its own painting into an off-screen buffer, so redraws don't flash an erased
 * background.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

internal class FlickerFreePanel : Panel
{
    public FlickerFreePanel()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint, value: true);
        SetStyle(ControlStyles.UserPaint, value: true);
        SetStyle(ControlStyles.DoubleBuffer, value: true);
    }
}

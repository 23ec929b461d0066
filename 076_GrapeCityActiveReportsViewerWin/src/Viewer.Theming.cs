/*
 * Converts a WinForms color to the viewer model's color by packing it into one ARGB integer with
 * ToArgb and rebuilding it with FromArgb.
 */
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    public partial class Viewer
    {
        private static GrapeCity.Viewer.Common.Color ToGcColor(System.Drawing.Color color)
        {
            return GrapeCity.Viewer.Common.Color.FromArgb(color.ToArgb());
        }
    }
}

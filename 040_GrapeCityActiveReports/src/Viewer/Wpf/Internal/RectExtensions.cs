/*
 * Extends System.Windows.Rect with scaling of position and size by one factor, and with shifting
 * by an offset.
 */
using System.Windows;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class RectExtensions
    {
        public static Rect Scale(this Rect rc, double factor)
        {
            return new Rect(rc.X * factor, rc.Y * factor, rc.Width * factor, rc.Height * factor);
        }
        public static Rect Move(this Rect rc, double dx, double dy)
        {
            // Rect is a struct passed by value, so Offset shifts only this copy, which is then
            // returned.
            rc.Offset(dx, dy);
            return rc;
        }
    }
}

/*
 * Extends System.Windows.Size with uniform scaling, per-axis scaling by another Size's width and
 * height, and growth by fixed amounts; each returns a new Size.
 */
using System.Windows;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class SizeExtensions
    {
        public static Size Scale(this Size sz, double factor)
        {
            return new Size(sz.Width * factor, sz.Height * factor);
        }
        public static Size Grow(this Size sz, double dx, double dy)
        {
            return new Size(sz.Width + dx, sz.Height + dy);
        }
        public static Size Scale(this Size sz, Size factor)
        {
            return new Size(sz.Width * factor.Width, sz.Height * factor.Height);
        }
    }

}

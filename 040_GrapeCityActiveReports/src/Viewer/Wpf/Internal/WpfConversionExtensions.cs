/*
 * Converts the viewer's colors, points, sizes and rectangles to and from their WPF counterparts by
 * copying fields one for one. It also scales WPF rectangles, either by the screen DPI or by a
 * fixed 96.
 */
using System.Windows;
using System.Windows.Media;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class WpfConversionExtensions
    {
        public static Color ToWpfSystem(this GrapeCity.Viewer.Common.Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        public static Point ToWpfSystem(this GrapeCity.Viewer.Common.Point p)
        {
            return new Point(p.X, p.Y);
        }

        public static Size ToWpfSystem(this GrapeCity.Viewer.Common.Size s)
        {
            return new Size(s.Width, s.Height);
        }

        public static Rect ToWpfSystem(this GrapeCity.Viewer.Common.Rect r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }

        public static GrapeCity.Viewer.Common.Rect ToRect(this Rect r)
        {
            return new GrapeCity.Viewer.Common.Rect(r.X, r.Y, r.Width, r.Height);
        }

        public static GrapeCity.Viewer.Common.Point ToPoint(this Point p)
        {
            return new GrapeCity.Viewer.Common.Point(p.X, p.Y);
        }

        public static GrapeCity.Viewer.Common.Size ToSize(this Size s)
        {
            return new GrapeCity.Viewer.Common.Size(s.Width, s.Height);
        }

        public static GrapeCity.Viewer.Common.Color ToColor(this Color c)
        {
            return GrapeCity.Viewer.Common.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Every coordinate is multiplied by ScreenInfo.ScreenDpi. For example, if ScreenDpi were
        /// 120, an X of 1.5 would become 180.
        /// </summary>
        public static Rect ToScreen(this Rect rect)
        {
            return new Rect(rect.X * ScreenInfo.ScreenDpi, rect.Y * ScreenInfo.ScreenDpi,
                rect.Width * ScreenInfo.ScreenDpi, rect.Height * ScreenInfo.ScreenDpi);
        }

        /// <summary>
        /// This uses a fixed factor of 96, the number of WPF device-independent units per inch,
        /// whatever the screen's DPI. An X of 0.5 becomes 48.
        /// </summary>
        public static Rect ToWpfRenderSystem(this Rect rect)
        {
            return new Rect(rect.X * 96, rect.Y * 96,
                rect.Width * 96, rect.Height * 96);
        }
    }
}

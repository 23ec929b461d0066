/*
 * Converts the viewer's own color, point, size, rectangle and font types to and from their
 * System.Drawing equivalents. Colors pass through a packed ARGB integer. Points, sizes and
 * rectangles copy their coordinates field by field and are narrowed to float or int on the way
 * into System.Drawing. Fonts are rebuilt from name, size, style, unit and GDI settings, with style
 * and unit cast between the two libraries' enum types.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    static class GraphicsConversionExtensions
    {
        public static Color ToSystem(this GrapeCity.Viewer.Common.Color c) => Color.FromArgb(c.ToArgb());
        public static GrapeCity.Viewer.Common.Color ToGcColor(this Color c) => GrapeCity.Viewer.Common.Color.FromArgb(c.ToArgb());
        public static PointF ToSystem(this GrapeCity.Viewer.Common.Point p) => new PointF((float)p.X, (float)p.Y);
        /// <summary>
        /// The int cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
        /// </summary>
        public static Point ToSystemI(this GrapeCity.Viewer.Common.Point p) => new Point((int)p.X, (int)p.Y);
        public static SizeF ToSystem(this GrapeCity.Viewer.Common.Size s) => new SizeF((float)s.Width, (float)s.Height);
        /// <summary>
        /// The size is converted to float and then rounded to the nearest integers, so 10.6 by 3.2
        /// becomes 11 by 3.
        /// </summary>
        public static Size ToSystemRound(this GrapeCity.Viewer.Common.Size s) => Size.Round(ToSystem(s));
        public static RectangleF ToSystem(this GrapeCity.Viewer.Common.Rect s) => new RectangleF((float)s.X, (float)s.Y, (float)s.Width, (float)s.Height);
        
        public static GrapeCity.Viewer.Common.Rect ToRect(this RectangleF s) => new GrapeCity.Viewer.Common.Rect(s.X, s.Y, s.Width, s.Height);
        public static GrapeCity.Viewer.Common.Rect ToRect(this Rectangle s) => new GrapeCity.Viewer.Common.Rect(s.X, s.Y, s.Width, s.Height);
        public static GrapeCity.Viewer.Common.Point ToPoint(this PointF s) => new GrapeCity.Viewer.Common.Point(s.X, s.Y);
        public static GrapeCity.Viewer.Common.Point ToPoint(this Point s) => new GrapeCity.Viewer.Common.Point(s.X, s.Y);
        
        /// <summary>
        /// RectangleF is a struct, so r is a copy and rc is left unchanged. Only the location
        /// moves: (1,2,10,10) offset by (5,5) gives (6,7,10,10).
        /// </summary>
        public static RectangleF OffsetBy(this RectangleF rc, PointF p) { var r = rc; r.Location += new SizeF(p); return r; }

        /// <summary>
        /// Style and unit are cast by their numeric values, so the two enum types must share the
        /// same numbering for each member.
        /// </summary>
        public static System.Drawing.Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font) =>
            new System.Drawing.Font(font.Name, font.Size, (System.Drawing.FontStyle)font.Style, (System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this System.Drawing.Font font) =>
            new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, font.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)font.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
    }
}

/*
 * Extension methods that convert colors, points, sizes, rectangles and fonts between the viewer's
 * own geometry types and System.Drawing, in both directions for most of them, plus a rectangle
 * offset helper. The font conversions map style and unit by casting enum values, which relies on
 * both enums sharing the same numeric values.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.Viewer.Common;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Point = GrapeCity.Viewer.Common.Point;
using Rectangle = GrapeCity.Viewer.Common.Rect;
using Size = GrapeCity.Viewer.Common.Size;
#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class GraphicsConversions
    {
        /// <summary>
        /// Colors travel as a packed ARGB integer, so alpha is kept in both directions.
        /// </summary>
        public static Color ToSystem(this GrapeCity.Viewer.Common.Color c) => Color.FromArgb(c.ToArgb());

        public static GrapeCity.Viewer.Common.Color ToGcColor(this Color c) => GrapeCity.Viewer.Common.Color.FromArgb(c.ToArgb());

        public static PointF ToSystem(this Point p) => new PointF((float) p.X, (float) p.Y);
        
        /// <summary>
        /// The int casts truncate toward zero, so a point at (2.7, -2.7) becomes (2, -2); ToSystem
        /// keeps the fraction as float.
        /// </summary>
        public static System.Drawing.Point ToSystemI(this Point p) => new System.Drawing.Point((int) p.X, (int) p.Y);

        public static SizeF ToSystem(this Size s) => new SizeF((float) s.Width, (float) s.Height);
        
        /// <summary>
        /// Unlike ToSystemI, this rounds to the nearest integer, so a width of 2.7 becomes 3 rather
        /// than 2.
        /// </summary>
        public static System.Drawing.Size ToSystemRound(this Size s) => System.Drawing.Size.Round(ToSystem(s));

        public static RectangleF ToSystem(this Rectangle s) => new RectangleF((float) s.X, (float) s.Y, (float) s.Width, (float) s.Height);

        public static Rectangle ToRect(this RectangleF s) => new Rectangle(s.X, s.Y, s.Width, s.Height);

        public static Rectangle ToRect(this System.Drawing.Rectangle s) => new Rectangle(s.X, s.Y, s.Width, s.Height);

        public static Point ToPoint(this PointF s) => new Point(s.X, s.Y);

        public static Point ToPoint(this System.Drawing.Point s) => new Point(s.X, s.Y);

        public static RectangleF OffsetBy(this RectangleF rc, PointF p)
        {
            // RectangleF is a struct, so res is a copy. Moving its location by p shifts the
            // rectangle and keeps its size, e.g. (10, 20) offset by (5, -3) gives (15, 17).
            var res = rc;
            res.Location += new SizeF(p);
            return res;
        }

        /// <see cref="System.Drawing.Font"/>のインスタンスに変換する。
        public static Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font) => new Font(font.Name, font.Size, (System.Drawing.FontStyle)font.Style, (System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);

        /// <see cref="GrapeCity.ActiveReports.Document.Drawing.Font"/>のインスタンスに変換する。
        public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this Font font) => new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, font.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)font.Style, (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
    }
}

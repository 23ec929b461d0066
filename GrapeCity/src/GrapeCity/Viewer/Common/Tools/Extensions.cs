/*
 * Converts the unqualified Color, Point, Size and Rect types to and from their System.Drawing
 * counterparts, and GDI+ fonts to and from the document Font type, by copying fields one to one.
 */
using System.Drawing;

namespace GrapeCity.Viewer.Common.Tools
{
    internal static class Extensions
    {
        /// <summary>
        /// Round-trips through the 32-bit ARGB value, so alpha and the three channels carry over,
        /// but the name of a known color does not.
        /// </summary>
        public static System.Drawing.Color ToSystem(this Color c)
        {
            return System.Drawing.Color.FromArgb(c.ToArgb());
        }

        public static Color ToGcColor(this System.Drawing.Color c)
        {
            return Color.FromArgb(c.ToArgb());
        }

        public static System.Drawing.PointF ToSystem(this Point p)
        {
            return new System.Drawing.PointF((float)p.X, (float)p.Y);
        }

        /// <summary>
        /// The int cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2; use ToSystem
        /// when fractions must be kept.
        /// </summary>
        public static System.Drawing.Point ToSystemI(this Point p)
        {
            return new System.Drawing.Point((int)p.X, (int)p.Y);
        }

        public static System.Drawing.SizeF ToSystem(this Size s)
        {
            return new System.Drawing.SizeF((float)s.Width, (float)s.Height);
        }

        /// <summary>
        /// Size.Round rounds each dimension to the nearest integer instead of truncating, so 10.6 x
        /// 3.2 becomes 11 x 3.
        /// </summary>
        public static System.Drawing.Size ToSystemRound(this Size s)
        {
            return System.Drawing.Size.Round(s.ToSystem());
        }

        public static System.Drawing.RectangleF ToSystem(this Rect s)
        {
            return new System.Drawing.RectangleF((float)s.X, (float)s.Y, (float)s.Width, (float)s.Height);
        }

        public static Rect ToRect(this System.Drawing.RectangleF s)
        {
            return new Rect(s.X, s.Y, s.Width, s.Height);
        }

        public static Rect ToRect(this System.Drawing.Rectangle s)
        {
            return new Rect(s.X, s.Y, s.Width, s.Height);
        }

        public static Point ToPoint(this System.Drawing.PointF s)
        {
            return new Point(s.X, s.Y);
        }

        public static Point ToPoint(this System.Drawing.Point s)
        {
            return new Point(s.X, s.Y);
        }

        public static System.Drawing.RectangleF OffsetBy(this System.Drawing.RectangleF rc, System.Drawing.PointF p)
        {
            // RectangleF is a struct, so result is a copy and the caller's rectangle stays
            // unchanged.
            var result = rc;
            result.Location += new System.Drawing.SizeF(p);
            return result;
        }

        public static System.Drawing.Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font)
        {
            // Style and unit are cast by numeric value, so the two enum types must keep matching
            // values for this conversion and ToSection to agree.
            return new System.Drawing.Font(font.Name, font.Size, (System.Drawing.FontStyle)font.Style,
                                     (System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this System.Drawing.Font font)
        {
            return new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, font.Size, (GrapeCity.ActiveReports.Document.Drawing.FontStyle)font.Style,
                                      (GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet,
                                      font.GdiVerticalFont);
        }
    }
}

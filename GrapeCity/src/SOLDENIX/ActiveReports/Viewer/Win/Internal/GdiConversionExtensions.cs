/*
 * Converts the viewer's double-based color, point, size and rectangle types to and from their
 * System.Drawing counterparts, and converts fonts between GDI+ and the document type. Colors pass
 * through a packed ARGB integer, so a System.Drawing color comes back without its known-color
 * name.
 */
using System.Drawing;
using GcColor = GrapeCity.Viewer.Common.Color;
using GcPoint = GrapeCity.Viewer.Common.Point;
using GcSize = GrapeCity.Viewer.Common.Size;
using GcRect = GrapeCity.Viewer.Common.Rect;
using DRFont = GrapeCity.ActiveReports.Document.Drawing.Font;
using DRFontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using DRGraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class GdiConversionExtensions
	{
		public static Color ToSystem(this GcColor a)
		{
			return Color.FromArgb(a.ToArgb());
		}

		public static GcColor ToGcColor(this Color a)
		{
			return GcColor.FromArgb(a.ToArgb());
		}

		public static PointF ToSystem(this GcPoint a)
		{
			return new PointF((float)a.X, (float)a.Y);
		}

		public static Point ToSystemI(this GcPoint a)
		{
			// The int casts truncate toward zero, so (2.7, -2.7) becomes (2, -2), unlike
			// ToSystemRound, which rounds.
			return new Point((int)a.X, (int)a.Y);
		}

		public static SizeF ToSystem(this GcSize a)
		{
			return new SizeF((float)a.Width, (float)a.Height);
		}

		public static Size ToSystemRound(this GcSize a)
		{
			return Size.Round(a.ToSystem());
		}

		public static RectangleF ToSystem(this GcRect a)
		{
			return new RectangleF((float)a.X, (float)a.Y, (float)a.Width, (float)a.Height);
		}

		public static GcRect ToRect(this RectangleF a)
		{
			return new GcRect((double)a.X, (double)a.Y, (double)a.Width, (double)a.Height);
		}

		public static GcRect ToRect(this Rectangle a)
		{
			return new GcRect((double)a.X, (double)a.Y, (double)a.Width, (double)a.Height);
		}

		public static GcPoint ToPoint(this PointF a)
		{
			return new GcPoint(a.X, a.Y);
		}

		public static GcPoint ToPoint(this Point a)
		{
			return new GcPoint(a.X, a.Y);
		}

		public static RectangleF OffsetBy(this RectangleF a, PointF b)
		{
			// RectangleF is a struct, so only the copy moves and a is unchanged: (1,1,5,5) offset
			// by (2,3) gives (3,4,5,5).
			RectangleF result = a;
			result.Location += new SizeF(b);
			return result;
		}

		public static Font ToGdi(this DRFont a)
		{
			// Style and unit are cast by numeric value, so the GDI+ and document enums must keep
			// the same values; the new Font belongs to the caller.
			return new Font(a.Name, a.Size, (FontStyle)a.Style, (GraphicsUnit)a.Unit, a.GdiCharSet, a.GdiVerticalFont);
		}

		public static DRFont ToSection(this Font a)
		{
			return new DRFont(a.Name, a.Size, (DRFontStyle)a.Style, (DRGraphicsUnit)a.Unit, a.GdiCharSet, a.GdiVerticalFont);
		}
	}
}

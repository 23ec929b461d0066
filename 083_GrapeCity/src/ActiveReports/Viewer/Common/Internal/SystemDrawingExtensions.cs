/*
 * Converts between the viewer's own color, point, size and rectangle types and their
 * System.Drawing counterparts, and between the document font type and a GDI font. Colors pass
 * through a single ARGB integer, so all four channels survive the trip both ways. Geometry is cast
 * to float for the `F` types; the integer variants either truncate (`ToSystemI`) or round
 * (`ToSystemRound`).
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal;

internal static class SystemDrawingExtensions
{
	public static Color ToSystem(this GrapeCity.Viewer.Common.Color c) => Color.FromArgb(c.ToArgb());

	public static GrapeCity.Viewer.Common.Color ToGcColor(this Color c) => GrapeCity.Viewer.Common.Color.FromArgb(c.ToArgb());

	public static PointF ToSystem(this GrapeCity.Viewer.Common.Point p) => new((float)p.X, (float)p.Y);

	/// <summary>
	/// The (int) casts truncate toward zero, so X = 2.7 becomes 2 and X = -2.7 becomes -2.
	/// </summary>
	public static Point ToSystemI(this GrapeCity.Viewer.Common.Point p) => new((int)p.X, (int)p.Y);

	public static SizeF ToSystem(this GrapeCity.Viewer.Common.Size s) => new((float)s.Width, (float)s.Height);

	/// <summary>
	/// The size is converted to SizeF first, then Size.Round rounds each dimension to the nearest
	/// integer, so a width of 10.6 becomes 11 rather than the 10 that a cast would give.
	/// </summary>
	public static Size ToSystemRound(this GrapeCity.Viewer.Common.Size s) => Size.Round(s.ToSystem());

	public static RectangleF ToSystem(this GrapeCity.Viewer.Common.Rect s) => new((float)s.X, (float)s.Y, (float)s.Width, (float)s.Height);

	public static GrapeCity.Viewer.Common.Rect ToRect(this RectangleF s) => new(s.X, s.Y, s.Width, s.Height);

	public static GrapeCity.Viewer.Common.Rect ToRect(this Rectangle s) => new(s.X, s.Y, s.Width, s.Height);

	public static GrapeCity.Viewer.Common.Point ToPoint(this PointF s) => new(s.X, s.Y);

	public static GrapeCity.Viewer.Common.Point ToPoint(this Point s) => new(s.X, s.Y);

	public static RectangleF OffsetBy(this RectangleF rc, PointF p)
	{
		// RectangleF is a struct, so only the local copy moves; the caller's rectangle is
		// unchanged.
		var val = rc;
		val.Location += new SizeF(p);
		return val;
	}

	/// <summary>
	/// Each call creates a new GDI Font, which is IDisposable, so the caller owns and should
	/// dispose the result.
	/// </summary>
	public static System.Drawing.Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font) => new(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);

	public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this System.Drawing.Font font) => new(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);

}

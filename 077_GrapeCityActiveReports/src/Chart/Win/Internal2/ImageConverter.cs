/*
 * Extension methods that turn chart-library fonts, images, paths and matrices into System.Drawing
 * objects, and images back again; CanvasGdi calls them just before each GDI+ call. Each ToGdi
 * builds a new object that the caller must dispose.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
  using System.IO;
  using System.Numerics;
  using System.Drawing;
  using System.Drawing.Drawing2D;

  internal static class ImageConverter
  {
    public static System.Drawing.Font ToGdi(this GrapeCity.ActiveReports.Chart.Drawing.Font font)
    {
      // Style, unit and other enum values are cast by number, relying on matching numeric values
      // in both libraries.
      return new System.Drawing.Font(font.Name, font.Size, (System.Drawing.FontStyle)font.Style, (System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
    }

    public static System.Drawing.Image ToGdi(this GrapeCity.ActiveReports.Chart.Drawing.Image image)
    {
      // The stream is left open, as a GDI+ image created from a stream may read from it for its
      // whole life.
      return System.Drawing.Image.FromStream(new MemoryStream(image.Data));
    }

    public static GrapeCity.ActiveReports.Chart.Drawing.Image FromGdi(this System.Drawing.Image image)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        // Re-encodes in the image's own format, then rewinds so FromStream reads from the
        // beginning.
        image.Save(ms, image.RawFormat);
        ms.Position = 0;
        return GrapeCity.ActiveReports.Chart.Drawing.Image.FromStream(ms);
      }
    }

    public static System.Drawing.Drawing2D.GraphicsPath ToGdi(this GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path)
    {
      // Copies both the points and their per-point type bytes, so curves, closed figures and
      // subpaths are kept.
      return new System.Drawing.Drawing2D.GraphicsPath(path.PathPoints, path.PathTypes);
    }

    /// <summary>
    /// Converts <see cref="T:System.Drawing.Drawing2D.Matrix"/> instance to
    /// <see cref="M:System.Numerics.Matrix3x2"/>.
    /// </summary>
    public static Matrix3x2 ToMatrix3x2(this System.Drawing.Drawing2D.Matrix matrix)
    {
      var m = matrix.Elements;
      // Elements are ordered m11, m12, m21, m22, dx, dy, the same order as Matrix3x2's
      // constructor, so a translation by (10, 20) ends up as M31 = 10 and M32 = 20.
      return new Matrix3x2(m[0], m[1], m[2], m[3], m[4], m[5]);
    }

    /// <summary>
    /// Converts <see cref="T:System.Numerics.Matrix3x2"/> instance to <see cref="M:System.Drawing.Drawing2D.Matrix"/>.
    /// </summary>
    public static System.Drawing.Drawing2D.Matrix ToMatrix(this Matrix3x2 matrix)
    {
      // Reverse of ToMatrix3x2: M31 and M32 become the GDI+ offsets dx and dy.
      return new System.Drawing.Drawing2D.Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31,
        matrix.M32);
    }
  }
}

/*
 * Converts fonts, images, paths and matrices between the chart's own drawing types and
 * System.Drawing through extension methods, and supplies default WinForms fonts whose creation can
 * be replaced by a registered factory.
 */
using System.ComponentModel;
using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
    internal static class GdiConversions
    {
        public static Font ToGdi(this Drawing.Font font)
        {
            // Enum values are cast directly, which relies on both enums using the same numeric
            // values.
            return new Font(font.Name, font.Size, (System.Drawing.FontStyle)font.Style, (System.Drawing.GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        public static Image ToGdi(this Drawing.Image image)
        {
            // The stream is not disposed because GDI+ needs it open for the whole lifetime of the
            // returned image.
            var stream = new System.IO.MemoryStream(image.Data);
            return Image.FromStream(stream);
        }

        public static Drawing.Image FromGdi(this Image image)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                // Saves in the image's own format so the round trip keeps its encoding; in-memory
                // bitmaps have no encoder for their raw format and are saved as PNG.
                var format = image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid
                    ? System.Drawing.Imaging.ImageFormat.Png
                    : image.RawFormat;
                image.Save(stream, format);
                // Rewinds the stream so the reader starts at the saved data instead of its end.
                stream.Position = 0;
                return Drawing.Image.FromStream(stream);
            }
       }

        public static System.Drawing.Drawing2D.GraphicsPath ToGdi(this Drawing.Drawing2D.GraphicsPath path)
        {
            // Builds a new GDI path from the point and type arrays, so later changes to either
            // path do not affect the other.
            return new System.Drawing.Drawing2D.GraphicsPath(path.PathPoints, path.PathTypes);
        }

        public static Matrix3x2 ToMatrix3x2(this System.Drawing.Drawing2D.Matrix matrix)
        {
            var e = matrix.Elements;
            // Elements are ordered m11, m12, m21, m22, dx, dy, which matches the Matrix3x2
            // constructor, with the offsets landing in M31 and M32.
            return new Matrix3x2(e[0], e[1], e[2], e[3], e[4], e[5]);
        }

        public static System.Drawing.Drawing2D.Matrix ToMatrix(this Matrix3x2 matrix)
        {
            // Inverse of ToMatrix3x2, so a round trip keeps all six values.
            return new System.Drawing.Drawing2D.Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32);
        }
    }
}

namespace GrapeCity.ActiveReports.Chart.Win
{
    /// <summary>
    /// Supplementary class for the canvas.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DefaultFontFactory
    {
        /// <summary>
        /// Stays null until SetDefaultWinFormsFont is called; while set, it produces every default
        /// font in place of the resource-named font.
        /// </summary>
        private static System.Func<float, FontStyle, Font> _fontFactory;

        /// <summary>
        /// Default font size for WinForm elements
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static Font DefaultWinFormsFont => GetDefaultWinFormsFont(
            float.Parse(Globalization.ResourceStrings.DefaultWinFormsFontSize));

        /// <summary>
        /// Default font size for tabstrips 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static Font DefaultTabsFont => GetDefaultWinFormsFont(
            float.Parse(Globalization.ResourceStrings.DefaultTabsFontSize));

        /// <summary>
        /// Create Winform elements default font
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Font GetDefaultWinFormsFont(float fontSize, FontStyle fontStyle = FontStyle.Regular)
        {
            if (_fontFactory != null)
                return _fontFactory.Invoke(fontSize, fontStyle);
            return new Font(Globalization.ResourceStrings.DefaultWinFormsFontName, fontSize, fontStyle);
        }

        /// <summary>
        /// Set factory to customize default WInForms font
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetDefaultWinFormsFont(System.Func<float, FontStyle, Font> fontFactory)
        {
            // Passing null restores the font named in the resource strings.
            _fontFactory = fontFactory;
        }
    }
}

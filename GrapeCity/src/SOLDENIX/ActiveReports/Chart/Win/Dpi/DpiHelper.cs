using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi {
    /// <summary>
    /// Provides utility for DPI awareness and scaling.
    /// </summary>
    internal static class DpiHelper {
        /// <summary>
        /// Base DPI at which a scale factor is 1.0; all "base pixel" values are relative to it.
        /// </summary>
        private const float DefaultDpi = 96f;

        /// <summary>
        /// System DPI.
        /// </summary>
        private static PointF _dpi;

        /// <summary>
        /// DPI is read once from a 1x1 bitmap's Graphics and cached for the process lifetime, so a
        /// later DPI change is not seen.
        /// </summary>
        static DpiHelper() {
            using (Bitmap bmo = new Bitmap(1, 1)) {
                using (System.Drawing.Graphics gra = System.Drawing.Graphics.FromImage(bmo)) {
                    _dpi = new PointF(gra.DpiX, gra.DpiY);
                }
            }
        }

        /// <summary>
        /// Gets the horizontal DPI of the primary screen.
        /// </summary>
        public static float DpiX => _dpi.X;


        /// <summary>
        /// Gets the verical DPI of the primary screen.
        /// </summary>
        public static float DpiY => _dpi.Y;

        /// <summary>
        /// Gets a <see cref="SizeF" /> indicating the scaling factors used to ensure the size of the
        /// system's user interface elements are logically consistent regardless of the display configuration.
        /// </summary>
        public static SizeF ScaleFactor => new SizeF(_dpi.X / DefaultDpi, _dpi.Y / DefaultDpi);

        /// <summary>
        /// Converts a horizontal length <paramref name="x" />, in inches, to device pixels.
        /// </summary>
        /// <param name="x">
        /// The horizontal size, in inches.
        /// </param>
        /// <returns>
        /// The horizontal size, in device pixels.
        /// </returns>
        public static int ScaleXToDevice(float x) {
            // Math.Round uses banker's rounding, so 0.5-pixel midpoints round to the even integer.
            return (int)Math.Round(x * _dpi.X);
        }

        /// <summary>
        /// Scales an <paramref name="x" />-coordinate from 96-DPI base pixels to
        /// device pixels.
        /// </summary>
        /// <param name="x">
        /// The horizontal size, in 96-DPI base pixels.
        /// </param>
        /// <returns>
        /// The horizontal size, in device pixels.
        /// </returns>
        public static int ScaleXFromBase(int x) {
            // Dividing by 96 gives inches, and ScaleXToDevice multiplies by the device DPI, so 16
            // base pixels at 120 DPI become round(16/96*120) = 20.
            return ScaleXToDevice(x / DefaultDpi);
        }

        /// <summary>
        /// Converts a vertical length <paramref name="y" />, in inches, to device pixels.
        /// </summary>
        /// <param name="y">
        /// The vertical size, in inches.
        /// </param>
        /// <returns>
        /// The vertical size, in device pixels.
        /// </returns>
        public static int ScaleYToDevice(float y) {
            return (int)Math.Round(y * _dpi.Y);
        }

        /// <summary>
        /// Scales a <paramref name="y" />-coordinate from 96-DPI base pixels to device pixels.
        /// </summary>
        /// <param name="y">
        /// The vertical size, in 96-DPI base pixels.
        /// </param>
        /// <returns>
        /// The vertical size, in device pixels.
        /// </returns>
        public static int ScaleYFromBase(int y) {
            // Same conversion as the horizontal case but uses DpiY, so 10 base pixels at 144 DPI
            // become 15.
            return ScaleYToDevice(y / DefaultDpi);
        }

        /// <summary>
        /// Scales a size from 96-DPI base pixels to device pixels.
        /// </summary>
        /// <param name="size">
        /// The size, in 96-DPI base pixels.
        /// </param>
        /// <returns>
        /// The size, in device pixels.
        /// </returns>
        public static Size ScaleSizeToDevice(this Size size) {
            return new Size(ScaleXFromBase(size.Width), ScaleYFromBase(size.Height));
        }

        /// <summary>
        /// Scales a point from 96-DPI base pixels to device pixels.
        /// </summary>
        /// <param name="point">
        /// The point, in 96-DPI base pixels.
        /// </param>
        /// <returns>
        /// The point, in device pixels.
        /// </returns>
        public static Point ScalePointToDevice(this Point point) {
            return new Point(ScaleXFromBase(point.X), ScaleYFromBase(point.Y));
        }

        /// <summary>
        /// Scales the size by DPI scaling factors.
        /// </summary>
        public static Size MultiplySize(this Size size, SizeF scaling) {
            // Each axis is rounded independently; 15x15 scaled by 1.25 gives 18.75, which rounds
            // to 19x19.
            return new Size((int)Math.Round(size.Width * scaling.Width), (int)Math.Round(size.Height * scaling.Height));
        }

        /// <summary>
        /// Multiplies the value by the factor and rounds the result.
        /// </summary>
        public static int MultiplyByFactor(this int dpi, float d) {
            // With factor 1.5, 7 gives 10.5, which rounds to 10 because midpoints round to even.
            return (int)Math.Round(dpi * d);
        }

        /// <summary>
        /// The size is treated as 96-DPI base pixels and scaled first, so a 16x16 request yields
        /// 24x24 at 144 DPI; pass an already-scaled size and it is scaled twice.
        /// </summary>
        public static Bitmap CreateResizedBitmap(this Image image, Size size) {
            return new Bitmap(image, ScaleSizeToDevice(size));
        }

        /// <summary>
        /// Each dimension is divided by the given scale, so a 96x96 autoscale dimension with scale
        /// 1.5x1.5 gives 64x64.
        /// </summary>
        public static SizeF ComputeAutoScaleRatio(this ContainerControl c, SizeF scale) {
            return new SizeF(c.CurrentAutoScaleDimensions.Width / scale.Width, c.CurrentAutoScaleDimensions.Height / scale.Height);
        }
    }
}

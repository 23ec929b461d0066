using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win
{
    /// <summary>
    /// Static helpers, mostly extension methods, that convert 96-DPI sizes, points, lengths and
    /// images to the DPI captured when this class is first used. Results are rounded with
    /// Math.Round's default midpoint-to-even rule. For example, a length of 3 at factor 1.5 gives
    /// 4.5, which rounds to 4, while 5 gives 7.5, which rounds to 8.
    /// </summary>
    static class DpiHelper
    {
        /// <summary>
        /// Baseline for all ScaleToCurrentDpi conversions. At 144 DPI, ScalingFactor is 1.5 and
        /// ScaleToCurrentDpiX(20) is round(20 / 96 * 144) = 30. At 96 DPI, values pass through
        /// unchanged.
        /// </summary>
        const float DefaultDpi = 96;
        /// <summary>
        /// X holds the horizontal DPI and Y the vertical DPI, so the two axes may differ. It is
        /// written only by the static constructor.
        /// </summary>
        static PointF _dpi;

        /// <summary>
        /// Runs once, before the first member is used. Every later conversion uses this captured
        /// DPI for the rest of the process.
        /// </summary>
        static DpiHelper()
        {
            // The 1x1 bitmap exists only to obtain a Graphics whose DpiX and DpiY can be read.
            // Both are disposed as soon as the values are copied.
            using (var image = new Bitmap(1, 1))
            using (var graphics = System.Drawing.Graphics.FromImage(image))
            {
                _dpi = new PointF(graphics.DpiX, graphics.DpiY);
            }
        }
        /// <summary>
        /// Gets the current DPI value along the x-axis
        /// </summary>
        public static float DpiX => _dpi.X;

        /// <summary>
        /// Gets the current DPI value along the y-axis
        /// </summary>
        public static float DpiY => _dpi.Y;

        /// <summary>
        /// Gets a <see cref="SizeF"/> used to scale between 96 DPI units and the current DPI units
        /// </summary>
        public static SizeF ScalingFactor => new SizeF(_dpi.X / DefaultDpi, _dpi.Y / DefaultDpi);

        /// <summary>
        /// Converts an inch unit measured along the x-axis to a pixel unit based on the current DPI  
        /// </summary>
        /// <param name="inchesX">An inch unit</param>
        /// <returns>A pixel unit</returns>
        public static int InchesToPixelsX(float inchesX) => (int)Math.Round(inchesX * _dpi.X);

        /// <summary>
        /// Converts a pixel unit measured at 96 DPI to the current DPI along the x-axis
        /// </summary>
        /// <param name="widthAt96Pdi">A pixel unit at 96 DPI</param>
        /// <returns>A pixel unit at the current DPI</returns>
        public static int ScaleToCurrentDpiX(int widthAt96Pdi) => InchesToPixelsX(widthAt96Pdi / DefaultDpi);

        /// <summary>
        /// Converts an inch unit measured along the y-axis to a pixel unit based on the current DPI
        /// </summary>
        /// <param name="inchesY">An inch unit</param>
        /// <returns>A pixel unit</returns>
        public static int InchesToPixelsY(float inchesY) => (int)Math.Round(inchesY * _dpi.Y);

        /// <summary>
        /// Converts a pixel unit measured at 96 DPI to the current DPI along the y-axis
        /// </summary>
        /// <param name="heightAt96Pdi">A pixel unit at 96 DPI</param>
        /// <returns>A pixel unit at the current DPI</returns>
        public static int ScaleToCurrentDpiY(int heightAt96Pdi) => InchesToPixelsY(heightAt96Pdi / DefaultDpi);

        /// <summary>
        /// Converts a size measured in 96 DPI (<paramref name="size"/> parameter) to the current DPI
        /// </summary>
        /// <param name="size">A size measured in 96 DPI</param>
        /// <returns>A <see cref="Size"/>  measured in the current DPI</returns>
        public static Size ScaleToCurrentDpi(this Size size) => new Size(
            ScaleToCurrentDpiX(size.Width),
            ScaleToCurrentDpiY(size.Height)
        );

        /// <summary>
        /// Converts a point measured in 96 DPI (<paramref name="point"/> parameter) to the current DPI
        /// </summary>
        /// <param name="point">A point measured in 96 DPI</param>
        /// <returns>A <see cref="Point"/>  measured in the current DPI</returns>
        public static Point ScaleToCurrentDpi(this Point point) => new Point(
            ScaleToCurrentDpiX(point.X),
            ScaleToCurrentDpiY(point.Y)
        );

        /// <summary>
        /// Scales a <see cref="Size"/> using the provided scaling factors
        /// </summary>
        /// <param name="size">A <see cref="Size"/> to scale</param>
        /// <param name="scalingFactor">A <see cref="SizeF"/> used to scale a <see cref="Size"/></param>
        /// <returns>A scaled <see cref="Size"/></returns>
        public static Size Scale(this Size size, SizeF scalingFactor) => new Size(
            (int)Math.Round(size.Width * scalingFactor.Width),
            (int)Math.Round(size.Height * scalingFactor.Height)
        );

        /// <summary>
        /// Scales an <see cref="int"/> value measuring length along an axis (X or Y) by the provided scaling factor
        /// </summary>
        /// <param name="length">A value measuring length along an axis</param>
        /// <param name="scalingFactor">A value used to scale a horizontal or vertical distance</param>
        /// <returns>A scaled <see cref="int"/> length value</returns>
        public static int Scale(this int length, float scalingFactor) => (int)Math.Round(length * scalingFactor);

        /// <summary>
        /// Converts an <paramref name="image"/> sized at 96 DPI (<paramref name="sizeAt96Dpi"/>) to the current DPI
        /// </summary>
        /// <param name="image">An image</param>
        /// <param name="sizeAt96Dpi">An image size at 96 DPI</param>
        /// <returns>A bitmap converted to the current DPI</returns>
        public static Bitmap ScaleToCurrentDpi(this Image image, Size sizeAt96Dpi) => new Bitmap(image, ScaleToCurrentDpi(sizeAt96Dpi));

        /// <summary>
        /// Retrieves the scaling factors by which the form was scaled at runtime
        /// </summary>
        /// <param name="containerControl">Any control that is a container and has auto-scaling properties</param>
        /// <param name="initialScaleDimensions"> <see cref="ContainerControl.CurrentAutoScaleDimensions"/> property values from a container control that was scaled at runtime</param>
        /// <returns>A <see cref="SizeF"/> value representing scaling factors</returns>
        public static SizeF GetScaleFactor(this ContainerControl containerControl, SizeF initialScaleDimensions) => new SizeF(
            containerControl.CurrentAutoScaleDimensions.Width / initialScaleDimensions.Width,
            containerControl.CurrentAutoScaleDimensions.Height / initialScaleDimensions.Height
        );
    }
}

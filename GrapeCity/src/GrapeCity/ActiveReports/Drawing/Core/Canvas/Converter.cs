using System.Drawing;
using System.Numerics;

namespace GrapeCity.ActiveReports.Drawing.Core.Canvas
{
    /// <summary>
    /// Provides methods to convert values from twips to points.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Twips are 1/20 of a point, so 1440 make one inch.
        /// </summary>
        private const int TwipsPerInch = 1440;

        /// <summary>
        /// Converts a value from points to twips.
        /// </summary>
        /// <param name="x">A value to be converted.</param>
        /// <param name="dpi">The dots per inch value.</param>
        /// <returns>A value converted from points to twips.</returns>
        public static float FromValue(float x, float dpi) => (float)System.Math.Round(x * TwipsPerInch / dpi, 2);

        /// <summary>
        /// Converts a value from twips to points.
        /// </summary>
        /// <param name="x">A value to be converted.</param>
        /// <param name="dpi">The dots per inch value.</param>
        /// <returns>A value converted from twips to points.</returns>
        public static float ToValue(float x, float dpi) => (float)System.Math.Round(x * dpi / TwipsPerInch, 2);

        /// <summary>
        /// Converts a point from twips to points.
        /// </summary>
        /// <param name="p">A point to be converted.</param>
        /// <param name="dpi">The dots per inch value.</param>
        /// <returns>A point converted from twips to points.</returns>
        public static PointF ToPoint(this Vector2 p, float dpi) => new PointF(ToValue(p.X, dpi), ToValue(p.Y, dpi));

        /// <summary>
        /// Converts a point from twips to points.
        /// </summary>
        /// <param name="p">A point to be converted.</param>
        /// <param name="dpi">The dots per inch value.</param>
        /// <returns>A point converted from twips to points.</returns>
        public static PointF ToPoint(PointF p, float dpi) => new PointF(ToValue(p.X, dpi), ToValue(p.Y, dpi));

        /// <summary>
        /// Converts a size from twips to points.
        /// </summary>
        /// <param name="twipsSize">A size to be converted.</param>
        /// <param name="dpi">The dots per inch value.</param>
        /// <returns>A size converted from twips to points.</returns>
        public static SizeF ToSize(SizeF twipsSize, float dpi) => new SizeF(
            ToValue(twipsSize.Width, dpi),
            ToValue(twipsSize.Height, dpi));

        /// <summary>
        /// Converts a rectangle from twips to points.
        /// </summary>
        /// <param name="r">A value to be converted.</param>
        /// <param name="dpi">The dots per inch value.</param>
        /// <returns>A rectangle converted from twips to points.</returns>
        public static RectangleF ToRect(RectangleF r, float dpi) => new RectangleF(
            ToValue(r.X, dpi),
            ToValue(r.Y, dpi),
            ToValue(r.Width, dpi),
            ToValue(r.Height, dpi));
    }
}

using System;

namespace GrapeCity.Viewer.Common
{
    /// <summary>
    /// RectExtensions class provides extended functions of <see cref="Rect"/>
    /// </summary>
    public static class RectExtensions
    {
        /// <summary>
        /// Get rounded rectangle
        /// </summary>
        /// <param name="rect">Initial rectangle</param>
        /// <param name="digits">Rounding digits for rounding</param>
        /// <returns>New rounded rectangle</returns>
        public static Rect Round(this Rect rect, int digits)
        {
            // Math.Round uses banker's rounding by default, e.g. 2.5 becomes 2 with 0 digits.
            // Edges are not rounded separately, so Right can drift.
            return new Rect(Math.Round(rect.X, digits), Math.Round(rect.Y, digits),
                Math.Round(rect.Width, digits), Math.Round(rect.Height, digits));
        }
    }
}

using System.Drawing;
using GrapeCity.ActiveReports.Core.Drawing.Gdi.Internal;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Provides GDI extension methods.
    /// </summary>
    public static class GraphicsExtensions
    {
        private const int TwipsPerInch = 1440;
        private const int TwipsPerPoint = 20;
        private const float TwipsPerMillimetr = 56.692913f;

        /// <summary>
        /// Gets the conversion rate between twips and <see cref="Graphics.PageUnit"/>.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> instance to get the conversion rate for.</param>
        /// <returns>The conversion rate between twips and <see cref="Graphics.PageUnit"/>.</returns>
        public static float GetTwipsInUnit(this Graphics g)
        {
            return GdiDrawingCanvas.GetTwipsPerUnit(g, g.PageUnit);
        }

        /// <summary>
        /// Gets the screen DPI corrected by scale factor.
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <returns>The scaled screen DPI.</returns>
        public static float GetDpi(this Graphics graphics)
        {
            // Page DPI including PageScale: with pixels as the unit at 96 DPI and scale 1, twips
            // per unit is 15 and the result is 96.
            return TwipsPerInch / GetTwipsInUnit(graphics) / graphics.PageScale;
        }

    }
}

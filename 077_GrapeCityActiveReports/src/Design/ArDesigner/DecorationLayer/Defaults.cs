/*
 * Holds the shared colours, pen and minimum control size for decorations. It also picks line
 * colours that stand out against a section background: when a preferred colour is too close to the
 * background, it uses red instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer
{
    /// <summary>
    /// Provides default settings for decorations.
    /// </summary>
    internal static class Defaults
    {
        private static readonly Color DefaultDecorationColor = Color.DimGray;

        private static Pen __decorationPen;

        /// <summary>
        /// The pen is created on first use and then shared by every caller, so callers must not
        /// dispose it or change it; Inset alignment draws its 2-unit stroke inside the rectangle
        /// edges.
        /// </summary>
        public static Pen DecorationPen => __decorationPen ?? (__decorationPen = new Pen(DecorationColor, DecorationPenWidth) { Alignment = System.Drawing.Drawing2D.PenAlignment.Inset });

		public const int DecorationPenWidth = 2;

		private static readonly Color _baselineColor = Color.Magenta;
		private static readonly Color _boundslineColor = Color.Blue;

        public static Color BaseLineColor => _baselineColor;

        /// Returns Euclidean distance between the two given colors.
        /// http://en.wikipedia.org/wiki/Euclidean_distance
        public static double CompareColors(Color c1, Color c2)
        {
            double dR = Math.Pow(Convert.ToDouble(c2.R) - Convert.ToDouble(c1.R), 2);
            double dG = Math.Pow(Convert.ToDouble(c2.G) - Convert.ToDouble(c1.G), 2);
            double dB = Math.Pow(Convert.ToDouble(c2.B) - Convert.ToDouble(c1.B), 2);
            // Distance in RGB space, with alpha ignored; white against CornflowerBlue
            // (100,149,237) gives sqrt(155²+106²+18²) ≈ 188.6.
            double dEuclidean = Math.Sqrt(dR + dB + dG);
            return dEuclidean;
        }

        public static Color GetBoundsSnapLineColor(Color sectionBackColor)
        {
            return GetContrastColor(sectionBackColor, _boundslineColor);
        }

        public static Color GetDimensionHelperColor(Color backColor)
        {
            return GetContrastColor(backColor, DimensionHelperColor);
        }

        private static Color GetContrastColor(Color backColor, Color color)
        {
            // An empty background means the section colour is unknown, so the preferred colour is
            // used as is.
            if (backColor == Color.Empty)
                return color;

            double dEuclidean = CompareColors(backColor, color);
            // Colours closer than 127 count as too similar, so the line is drawn red instead; with
            // a white background, CornflowerBlue at about 188.6 stays blue.
            if (Math.Abs(dEuclidean) >= 127)
                return color;

            else
                return Color.Red;
        }

        public static Color BoundsSnapLineColor => _boundslineColor;

        public static Color DecorationColor => DefaultDecorationColor;

        private static readonly SizeF _minimalControlSize = new SizeF(0.1f, 0.1f);

		public static readonly Color SizeBorderColor = Color.DarkSeaGreen;

        /// <summary>
        /// Gets the minimal size of a control
        /// </summary>
        [SuppressMessage("?", "IDE1006")]
        public static SizeF MinimalControlSize => _minimalControlSize;

        private static readonly Color DimensionHelperColor = Color.CornflowerBlue;
	}
}

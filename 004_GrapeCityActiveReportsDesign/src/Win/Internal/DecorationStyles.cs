/*
 * Shared drawing styles for decorations: two pens created lazily and cached in static fields, and
 * a snap-line color picked against a background color.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	static class DecorationStyles
	{
		public const int DecorationPenWidth = 2;

		private const int RubberPenWidth = 1;

		/// <summary>
		/// Created on first access, then returned as the same shared instance.
		/// </summary>
		private static System.Drawing.Pen _decorationPen;

		private static System.Drawing.Pen _rubberPen;

		public static readonly Color DecorationColor = Color.Black;
		public static readonly Color BoundsSnapLineColor = Color.Blue;

		public static System.Drawing.Pen DecorationPen
		{
			get
			{
				System.Drawing.Pen decorationPen = _decorationPen;
				if (decorationPen == null)
				{
					decorationPen = new System.Drawing.Pen(DecorationStyles.DecorationColor, 2f);
					// Inset alignment keeps the 2-unit stroke inside the drawn rectangle rather
					// than centred on its edge.
					decorationPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
					_decorationPen = decorationPen;
				}
				return decorationPen;
			}
		}

		public static System.Drawing.Pen RubberPen
		{
			get
			{
				System.Drawing.Pen rubberPen = _rubberPen;
				if (rubberPen == null)
				{
					rubberPen = new System.Drawing.Pen(DecorationStyles.DecorationColor, 1f);
					rubberPen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
					// Dashes and gaps of three pen widths each.
					rubberPen.DashPattern = new float[2] { 3f, 3f };
					_rubberPen = rubberPen;
				}
				return rubberPen;
			}
		}

		/// <summary>
		/// Euclidean distance between the colors in RGB space; alpha is ignored. Example: black to
		/// blue is sqrt(0 + 0 + 255²) = 255.
		/// </summary>
		private static double CompareColors(Color color1, Color color2)
		{
			double redSquared = Math.Pow(Convert.ToDouble(color2.R) - Convert.ToDouble(color1.R), 2.0);
			double greenSquared = Math.Pow(Convert.ToDouble(color2.G) - Convert.ToDouble(color1.G), 2.0);
			double blueSquared = Math.Pow(Convert.ToDouble(color2.B) - Convert.ToDouble(color1.B), 2.0);
			return Math.Sqrt(redSquared + blueSquared + greenSquared);
		}

		public static Color GetBoundsSnapLineColor(Color backColor)
		{
			if (backColor == Color.Empty)
			{
				return DecorationStyles.BoundsSnapLineColor;
			}
			// A background closer than 127 to blue gets red instead: pure blue (distance 0) gives
			// red, while white, about 360.6 away, keeps blue.
			return (!(CompareColors(backColor, DecorationStyles.BoundsSnapLineColor) < 127.0)) ? DecorationStyles.BoundsSnapLineColor : Color.Red;
		}
	}
}

/*
 * Shared drawing settings for designer decorations. It offers a solid pen of width 2 and a dashed
 * rubber-band pen of width 1, both black and each created on first use and then reused. It also
 * picks a snap-line colour that stays visible against a given background.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DecorationStyle
	{
		public const int DecorationPenWidth = 2;
		private const int RubberPenWidth = 1;
		public static readonly Color DecorationColor = Color.Black;
		public static readonly Color BoundsSnapLineColor = Color.Blue;

		private static Pen _decorationPen;
		private static Pen _rubberPen;

		public static Pen DecorationPen
		{
			get
			{
				Pen pen = _decorationPen;
				if (pen == null)
				{
					// Inset alignment draws the stroke inside the shape's outline instead of
					// centred on it.
					pen = new Pen(DecorationColor, DecorationPenWidth)
					{
						Alignment = System.Drawing.Drawing2D.PenAlignment.Inset
					};
					_decorationPen = pen;
				}

				return pen;
			}
		}

		public static Pen RubberPen
		{
			get
			{
				Pen pen = _rubberPen;
				if (pen == null)
				{
					// The 3,3 dash pattern gives dashes and gaps each three pen widths long.
					pen = new Pen(DecorationColor, RubberPenWidth)
					{
						Alignment = System.Drawing.Drawing2D.PenAlignment.Inset,DashPattern = new float[] { 3, 3 }
					};
					_rubberPen = pen;
				}

				return pen;

			}
		}

		/// <summary>
		/// Euclidean distance between the two colours in RGB space; alpha is ignored.
		/// </summary>
		private static double CompareColors(Color a, Color b)
		{
			double p = Math.Pow(Convert.ToDouble(b.R) - Convert.ToDouble(a.R), 2);
			double p1 = Math.Pow(Convert.ToDouble(b.G) - Convert.ToDouble(a.G), 2);
			double p2 = Math.Pow(Convert.ToDouble(b.B) - Convert.ToDouble(a.B), 2);
			return Math.Sqrt(p + p2 + p1);
		}

		public static Color GetBoundsSnapLineColor(Color background)
		{
			if (background == Color.Empty)
			{
				return BoundsSnapLineColor;
			}

			// Example: a white background is about 360.6 from blue, so blue is kept. A background
			// of (0,0,200) is 55 away, which is below 127, so red is used instead. An empty
			// background skips the comparison.
			return CompareColors(background, BoundsSnapLineColor) < 127 ? Color.Red : BoundsSnapLineColor;
		}
	}
}

/*
 * Supplies shared drawing settings for designer decorations: two lazily created, cached pens and a
 * snap-line color chosen to contrast with the background.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DecorationStyles
	{
		public const int DecorationPenWidth = 2;
		public static readonly Color DecorationColor = Color.Black;

		private const int RubberPenWidth = 1;

		private static Pen _decorationPen;
		private static Pen _rubberPen;

		public static Pen DecorationPen
		{
			get
			{
				Pen p = _decorationPen;
				if( p == null )
				{
					p = new Pen( DecorationColor, DecorationPenWidth );
					p.Alignment = PenAlignment.Inset;
					_decorationPen = p;
				}
				return p;
			}
		}

		public static Pen RubberPen
		{
			get
			{
				Pen p = _rubberPen;
				if( p == null )
				{
					p = new Pen( DecorationColor, RubberPenWidth );
					p.Alignment = PenAlignment.Inset;
					// A dash pattern is scaled by pen width, so with width 1 this draws 3 units on
					// and 3 off.
					p.DashPattern = new float[] { 3, 3 };
					_rubberPen = p;
				}
				return p;
			}
		}
		/// <summary>
		/// Euclidean distance between two colors in RGB space, ignoring alpha; it ranges from 0 to
		/// about 441.7.
		/// </summary>
		private static double CompareColors(Color c1, Color c2)
		{
			double r = System.Math.Pow(System.Convert.ToDouble(c2.R) - System.Convert.ToDouble(c1.R), 2);
			double g = System.Math.Pow(System.Convert.ToDouble(c2.G) - System.Convert.ToDouble(c1.G), 2);
			double b = System.Math.Pow(System.Convert.ToDouble(c2.B) - System.Convert.ToDouble(c1.B), 2);
			return System.Math.Sqrt(r + b + g);
		}

		public static readonly Color BoundsSnapLineColor = Color.Blue;

		public static Color GetBoundsSnapLineColor(Color backGroundColor)
		{
			if (backGroundColor == Color.Empty)
				return BoundsSnapLineColor;
			// A background within distance 127 of blue switches to red. For (0, 0, 200) the
			// distance is 55, giving red; for white it is about 360.6, keeping blue.
			return (CompareColors(backGroundColor, BoundsSnapLineColor) < 127 ? Color.Red : BoundsSnapLineColor);
		}
	}
}

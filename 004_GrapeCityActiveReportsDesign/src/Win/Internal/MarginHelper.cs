/*
 * Computes and draws the page margins of a scaled paper preview. Each margin side is first turned
 * into pixels by multiplying it by the DPI, then divided by the preview's aspect ratio so it
 * shrinks along with the paper. The per-side point helpers place each margin line inside the paper
 * rectangle. GetContentArea combines them into the rectangle between the lines, and DrawMargins
 * draws dashed lines along that rectangle's edges, stretched across the whole paper. The renderer
 * calls IsInvalidMargins first and builds a content area only when it returns false, because
 * margins that meet or exceed the paper would give an empty or negative size.
 */
using System;
using System.Drawing;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Color = global::System.Drawing.Color;
	using Point = global::System.Drawing.Point;
	internal static class MarginHelper
	{
		/// <summary>
		/// True when the scaled left plus right margins reach or exceed the paper width, or top
		/// plus bottom reach or exceed its height. Example: with a 320 px wide paper, margins of 96
		/// + 96 px at ratio 2.55 scale to about 75.3, which fits, so the width test is false.
		/// </summary>
		internal static bool IsInvalidMargins(Margin margins, Rectangle paperArea, double aspectRatio)
		{
			return paperArea.Width <= GetScaledMargin(margins.Left + margins.Right, aspectRatio) ||
			       paperArea.Height <= GetScaledMargin(margins.Top + margins.Bottom, aspectRatio);
		}

		/// <summary>
		/// Example: paper (10, 20, 400, 500) with every margin 96 at ratio 2 scales each margin to
		/// 48. That puts left x at 58, right x at 362, top y at 68 and bottom y at 472, giving (58,
		/// 68, 304, 404). Only the first points are read, plus the bottom's second point, whose Y
		/// is the same.
		/// </summary>
		internal static Rectangle GetContentArea(Graphics graphics, Rectangle paperArea, Margin margins, double aspectRatio)
		{
			(Point leftMarginPoint1, Point leftMarginPoint2) = CalculateLeftMarginPoints(paperArea, margins, aspectRatio);
			(Point rightMarginPoint1, Point rightMarginPoint2) = CalculateRightMarginPoints(paperArea, margins, aspectRatio);
			(Point topMarginPoint1, Point topMarginPoint2) = CalculateTopMarginPoints(paperArea, margins, aspectRatio);
			(Point bottomMarginPoint1, Point bottomMarginPoint2) = CalculateBottomMarginPoints(paperArea, margins, aspectRatio);

			return new Rectangle(
				new Point(leftMarginPoint1.X, topMarginPoint1.Y),
				new System.Drawing.Size(rightMarginPoint1.X - leftMarginPoint1.X, bottomMarginPoint2.Y - topMarginPoint1.Y));
		}

		/// <summary>
		/// Each line runs from one paper edge to the other, not just along the content area, so the
		/// lines cross near the paper corners.
		/// </summary>
		internal static void DrawMargins(Graphics graphics, Rectangle paperArea, Rectangle contentArea)
		{
			DrawMargin(graphics, new Point(contentArea.Left, paperArea.Top), new Point(contentArea.Left, paperArea.Bottom));
			DrawMargin(graphics, new Point(contentArea.Right, paperArea.Top), new Point(contentArea.Right, paperArea.Bottom));
			DrawMargin(graphics, new Point(paperArea.Left, contentArea.Top), new Point(paperArea.Right, contentArea.Top));
			DrawMargin(graphics, new Point(paperArea.Left, contentArea.Bottom), new Point(paperArea.Right, contentArea.Bottom));
		}

		private static Color marginColor = Color.DarkGray;
		private static float marginDashLenght = 4f;

		/// <summary>
		/// A one-pixel dark gray pen with equal dashes and gaps of 4. DashPattern is in multiples
		/// of the pen width, so this gives 4 px on and 4 px off.
		/// </summary>
		private static Pen CreateMarginPen()
		{
			Pen pen = new Pen(marginColor, 1);
			pen.DashPattern = new[] { marginDashLenght, marginDashLenght };
			return pen;
		}

		/// <summary>
		/// A new pen is created and disposed for every line, so no pen is kept between paints.
		/// </summary>
		internal static void DrawMargin(Graphics g, Point point1, Point point2)
		{
			using (Pen p = CreateMarginPen())
			{
				g.DrawLine(p, point1, point2);
			}
		}

		/// <summary>
		/// The sides go to the Margin constructor in left, right, top, bottom order, and each
		/// becomes a whole number of pixels.
		/// </summary>
		internal static Margin GetPixelsMargins(Margin inchesMargin, float dpi)
		{
			return new Margin(
				InchesToPixels(inchesMargin.Left, dpi),
				InchesToPixels(inchesMargin.Right, dpi),
				InchesToPixels(inchesMargin.Top, dpi),
				InchesToPixels(inchesMargin.Bottom, dpi));
		}

		/// <summary>
		/// Example: 0.5 at 96 dpi gives 48. Convert.ToInt32 rounds to the nearest integer with ties
		/// to even, so 0.26 at 96 (24.96) gives 25.
		/// </summary>
		private static int InchesToPixels(float inches, float dpi)
		{
			return Convert.ToInt32(inches * dpi);
		}

		/// <summary>
		/// AspectRatioCalculator returns 1 or a larger shrink factor, so this maps a full-size
		/// pixel value onto the shrunk preview. At ratio 1 the value is unchanged.
		/// </summary>
		internal static double GetScaledMargin(float initialValue, double aspectRatio)
		{
			return initialValue / aspectRatio;
		}

		/// <summary>
		/// Both points share the X of the left margin line, which runs from the paper's top edge to
		/// its bottom edge.
		/// </summary>
		private static (Point, Point) CalculateLeftMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
		{
			var x1 = Convert.ToInt32(paperArea.X + GetScaledMargin(margin.Left, aspectRatio));
			var y1 = paperArea.Y;
			var x2 = Convert.ToInt32(paperArea.X + GetScaledMargin(margin.Left, aspectRatio));
			var y2 = Convert.ToInt32(paperArea.Y + paperArea.Height);

			return (new Point(x1, y1), new Point(x2, y2));
		}

		/// <summary>
		/// The right line sits the scaled right margin in from the paper's right edge (X + Width).
		/// </summary>
		private static (Point, Point) CalculateRightMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
		{
			var x1 = Convert.ToInt32(paperArea.X + paperArea.Width - GetScaledMargin(margin.Right, aspectRatio));
			var y1 = paperArea.Y;
			var x2 = Convert.ToInt32(paperArea.X + paperArea.Width - GetScaledMargin(margin.Right, aspectRatio));
			var y2 = Convert.ToInt32(paperArea.Y + paperArea.Height);

			return (new Point(x1, y1), new Point(x2, y2));
		}

		/// <summary>
		/// A horizontal line across the full paper width, the scaled top margin below the paper's
		/// top edge.
		/// </summary>
		private static (Point, Point) CalculateTopMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
		{
			var x1 = paperArea.X;
			var y1 = Convert.ToInt32(paperArea.Y + GetScaledMargin(margin.Top, aspectRatio));
			var x2 = Convert.ToInt32(paperArea.X + paperArea.Width);
			var y2 = y1;

			return (new Point(x1, y1), new Point(x2, y2));
		}

		/// <summary>
		/// A horizontal line across the full paper width, the scaled bottom margin above the
		/// paper's bottom edge.
		/// </summary>
		private static (Point, Point) CalculateBottomMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
		{
			var x1 = paperArea.X;
			var y1 = Convert.ToInt32(paperArea.Y + paperArea.Height - GetScaledMargin(margin.Bottom, aspectRatio));
			var x2 = Convert.ToInt32(paperArea.X + paperArea.Width);
			var y2 = y1;

			return (new Point(x1, y1), new Point(x2, y2));
		}
	}
}

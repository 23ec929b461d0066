/*
 * Converts rectangles between twips (1440 per inch) and device pixels at given horizontal and
 * vertical DPI, and scales sizes and rectangles by factors. For example, at 96 DPI, 1440 twips
 * become 96 pixels.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal static class PrimitivesExtensions
	{
		public static RectangleF FromTwipsToPx(this RectangleF rectangle, float dpiX, float dpiY)
		{
			return new RectangleF(rectangle.Left * dpiX / 1440f, rectangle.Top * dpiY / 1440f, rectangle.Width * dpiX / 1440f, rectangle.Height * dpiY / 1440f);
		}

		public static Rectangle FromPxToTwips(this Rectangle rectangle, float dpiX, float dpiY)
		{
			// The int casts truncate toward zero, so fractions of a twip are dropped. For example,
			// 1 px at 96 DPI is exactly 15 twips.
			return new Rectangle((int)((float)rectangle.Left * 1440f / dpiX), (int)((float)rectangle.Top * 1440f / dpiY), (int)((float)rectangle.Width * 1440f / dpiX), (int)((float)rectangle.Height * 1440f / dpiY));
		}

		public static SizeF Scale(this SizeF size, float factor)
		{
			return new SizeF(size.Width * factor, size.Height * factor);
		}

		public static Rectangle ToRectangle(this RectangleF rectangle)
		{
			// Coordinates are truncated, not rounded, so 2.9 becomes 2 and -2.9 becomes -2.
			return new Rectangle((int)rectangle.Left, (int)rectangle.Top, (int)rectangle.Width, (int)rectangle.Height);
		}

		public static RectangleF Scale(this RectangleF rectangle, float factorX, float factorY)
		{
			return new RectangleF(rectangle.Left * factorX, rectangle.Top * factorY, rectangle.Width * factorX, rectangle.Height * factorY);
		}
	}
}

/*
 * Extension helpers that convert rectangles between twips (1440 per inch) and pixels at a given
 * DPI, and scale sizes and rectangles.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal static class PrimitivesExtensions
	{
		public static RectangleF FromTwipsToPx(this RectangleF rect, float dpiX, float dpiY)
		{
			// For example, Left of 1440 twips at 96 dpi becomes 96 px.
			return new RectangleF((rect.Left * dpiX) / 1440f, (rect.Top * dpiY) / 1440f, (rect.Width * dpiX) / 1440f, (rect.Height * dpiY) / 1440f);
		}

		public static Rectangle FromPxToTwips(this Rectangle rect, float dpiX, float dpiY)
		{
			// The product is an int and the division by DPI is done in float; the cast then
			// truncates, so 1 px at 100 dpi is 14.4 and is stored as 14.
			return new Rectangle((int)((rect.Left * 1440) / dpiX), (int)((rect.Top * 1440) / dpiY), (int)((rect.Width * 1440) / dpiX), (int)((rect.Height * 1440) / dpiY));
		}

		public static SizeF Scale(this SizeF size, float factor)
		{
			return new SizeF(size.Width * factor, size.Height * factor);
		}

		public static Rectangle ToRectangle(this RectangleF rect)
		{
			// Each value is truncated toward zero, so 10.9 becomes 10 and -0.5 becomes 0.
			return new Rectangle((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
		}

		public static RectangleF Scale(this RectangleF rect, float scaleX, float scaleY)
		{
			return new RectangleF(rect.Left * scaleX, rect.Top * scaleY, rect.Width * scaleX, rect.Height * scaleY);
		}
	}
}

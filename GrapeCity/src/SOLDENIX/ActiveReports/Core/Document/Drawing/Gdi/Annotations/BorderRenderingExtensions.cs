/*
 * Draws annotation borders as an ellipse or a rectangle in the border's color with a fixed thin
 * pen, and draws nothing when the color is Empty. The general Render picks the shape from the
 * border's runtime type; a null border or any other type draws nothing.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Document.Section.Annotations;

	internal static class BorderRenderingExtensions
	{
		public static void Render(this Border border, Graphics graphics, PointF location, bool printing)
		{
			BorderCircle borderCircle = border as BorderCircle;
			if (borderCircle != null)
			{
				borderCircle.Render(graphics, location, printing);
				return;
			}
			BorderRectangle borderRectangle = border as BorderRectangle;
			if (borderRectangle != null)
			{
				borderRectangle.Render(graphics, location, printing);
			}
		}

		public static void Render(this BorderCircle border, Graphics graphics, PointF location, bool printing)
		{
			if (border.Color == Color.Empty)
			{
				return;
			}
			// 0.0069444445 inch is 0.69 device units when printing at 100 per inch, or about 0.67
			// pixels at 96 DPI.
			float width = UnitConverter.InchesToDeviceX(graphics, 0.0069444445f, printing);
			using (Pen pen = new Pen(border.Color, width))
			{
				RectangleF bounds = border.Bounds;
				bounds.Offset(location);
				bounds = UnitConverter.InchesToDevice(graphics, bounds, printing);
				// The corner is rounded up and the size truncated, so the shape never starts left
				// of or above the converted bounds.
				Rectangle rect = new Rectangle(Point.Ceiling(bounds.Location), Size.Truncate(bounds.Size));
				graphics.DrawEllipse(pen, rect);
			}
		}

		public static void Render(this BorderRectangle border, Graphics graphics, PointF location, bool printing)
		{
			if (border.Color == Color.Empty)
			{
				return;
			}
			float width = UnitConverter.InchesToDeviceX(graphics, 0.0069444445f, printing);
			using (Pen pen = new Pen(border.Color, width))
			{
				// Inset alignment keeps the whole stroke inside the rectangle.
				pen.Alignment = PenAlignment.Inset;
				RectangleF bounds = border.Bounds;
				bounds.Offset(location);
				bounds = UnitConverter.InchesToDevice(graphics, bounds, printing);
				Rectangle rect = new Rectangle(Point.Ceiling(bounds.Location), Size.Truncate(bounds.Size));
				graphics.DrawRectangle(pen, rect);
			}
		}
	}
}

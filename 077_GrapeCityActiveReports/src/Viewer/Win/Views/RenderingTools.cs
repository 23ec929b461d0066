/*
 * Draws or fills a GraphicsPath with antialiasing and half-pixel offset, then restores the
 * caller's smoothing and offset modes. It also builds a closed rectangle path with rounded
 * corners, which the tool strip renderer uses for item highlights.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	internal static class RenderingTools
	{
		public static void DrawPath(Graphics graphics, Pen pen, GraphicsPath path)
		{
			var smoothingBe = graphics.SmoothingMode;
			var pixelOffsetMode = graphics.PixelOffsetMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.PixelOffsetMode = PixelOffsetMode.Half;
			graphics.DrawPath(pen, path);
			graphics.SmoothingMode = smoothingBe;
			graphics.PixelOffsetMode = pixelOffsetMode;
		}

		public static void FillPath(Graphics graphics, Brush brush, GraphicsPath path)
		{
			var smoothingBe = graphics.SmoothingMode;
			var pixelOffsetMode = graphics.PixelOffsetMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.PixelOffsetMode = PixelOffsetMode.Half;
			graphics.FillPath(brush, path);
			graphics.SmoothingMode = smoothingBe;
			graphics.PixelOffsetMode = pixelOffsetMode;
		}

		public static GraphicsPath CreateRoundedRect(Rectangle bounds)
		{
			var rect = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			// The value 4 is the size of the arc's bounding square, so each corner curves with a 2
			// px radius.
			var radius = 2 * 2;
			var size = new Size(radius, radius);
			var arc = new Rectangle(rect.Location, size);
			var path = new GraphicsPath();

			// The arcs run clockwise from the top-left corner. For bounds (1,1,22,20) their
			// squares sit at (1,1), (19,1), (19,17) and (1,17), and the path adds the straight
			// edges between them.
			path.AddArc(arc, 180, 90);

			arc.X = rect.Right - radius;
			path.AddArc(arc, 270, 90);

			arc.Y = rect.Bottom - radius;
			path.AddArc(arc, 0, 90);

			arc.X = rect.Left;
			path.AddArc(arc, 90, 90);

			// This joins the bottom-left arc back to the start, which closes the left edge.
			path.CloseFigure();

			return path;
		}
	}
}

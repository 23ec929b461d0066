/*
 * Provides anti-aliased drawing helpers and builds the rounded-rectangle path used by the tool
 * strip renderer. The draw and fill helpers switch the Graphics to anti-aliasing and high-quality
 * pixel offset for that single call, then restore the caller's settings.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal static class RenderingTools
	{
		#region  Vector helpers methods

		public static void DrawPath(Graphics graphics, Pen pen, GraphicsPath path)
		{
			SmoothingMode oldSmoothingMode = graphics.SmoothingMode;
			PixelOffsetMode oldPixelOffsetMode = graphics.PixelOffsetMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			graphics.DrawPath(pen, path);
			graphics.SmoothingMode = oldSmoothingMode;
			graphics.PixelOffsetMode = oldPixelOffsetMode;
		}

		public static void FillPath(Graphics graphics, Brush brush, GraphicsPath path)
		{
			SmoothingMode oldSmoothingMode = graphics.SmoothingMode;
			PixelOffsetMode oldPixelOffsetMode = graphics.PixelOffsetMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			graphics.FillPath(brush, path);
			graphics.SmoothingMode = oldSmoothingMode;
			graphics.PixelOffsetMode = oldPixelOffsetMode;
		}

		public static GraphicsPath CreateRoundedRect(Rectangle rect)
		{
			var arc = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
			
			// The corner arcs use a fixed 4-pixel square, so every corner has a 2-pixel radius
			// whatever the rectangle's size.
			int diameter = (int)(2 * 2);
			var arcSize = new Size(diameter, diameter);
			// The same square is moved from corner to corner, tracing the outline clockwise: for
			// (1,1,22,20) it sits at x 1 or 19 and y 1 or 17.
			var arcRect = new Rectangle(arc.Location, arcSize);

			var path = new GraphicsPath();

			// top left arc  
			path.AddArc(arcRect, 180, 90);

			// top right arc  
			arcRect.X = arc.Right - diameter;
			path.AddArc(arcRect, 270, 90);

			// bottom right arc  
			arcRect.Y = arc.Bottom - diameter;
			path.AddArc(arcRect, 0, 90);

			// bottom left arc 
			arcRect.X = arc.Left;
			path.AddArc(arcRect, 90, 90);

			// Closing the figure joins the last arc back to the first, which adds the left edge.
			path.CloseFigure();
			return path;
		}

		#endregion
	}
}

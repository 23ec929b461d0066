/*
 * Helpers that stroke or fill a GraphicsPath with antialiasing and half-pixel offset, then put
 * back the caller's smoothing and pixel-offset modes. They also build a rounded-rectangle path
 * with a fixed 2-pixel corner radius, which the tool strip renderer passes to these helpers.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Viewer.Win.Views {
  static class RenderingTools {
    public static void DrawPath(Graphics graphics, Pen pen, GraphicsPath path) {
      var prevSmoothingMode = graphics.SmoothingMode;
      var prevPixelOffsetMode = graphics.PixelOffsetMode;
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      graphics.PixelOffsetMode = PixelOffsetMode.Half;
      graphics.DrawPath(pen, path);
      graphics.SmoothingMode = prevSmoothingMode;
      graphics.PixelOffsetMode = prevPixelOffsetMode;
    }

    public static void FillPath(Graphics graphics, Brush brush, GraphicsPath path) {
      var prevSmoothingMode = graphics.SmoothingMode;
      var prevPixelOffsetMode = graphics.PixelOffsetMode;
      graphics.SmoothingMode = SmoothingMode.AntiAlias;
      graphics.PixelOffsetMode = PixelOffsetMode.Half;
      graphics.FillPath(brush, path);
      graphics.SmoothingMode = prevSmoothingMode;
      graphics.PixelOffsetMode = prevPixelOffsetMode;
    }

    /// <summary>
    /// Adds four 90-degree arcs in 4x4 boxes clockwise from the top-left; GraphicsPath joins
    /// consecutive arcs with straight edges. For bounds (1,1,22,20), the arc boxes sit at (1,1),
    /// (19,1), (19,17) and (1,17).
    /// </summary>
    public static GraphicsPath CreateRoundedRect(Rectangle bounds) {
      var rect = new Rectangle(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
      var gRadius = 2;
      var gDiameter = gRadius * 2;
      var gSize = new Size(gDiameter, gDiameter);

      var arc = new Rectangle(rect.Location, gSize);
      var path = new GraphicsPath();
      path.AddArc(arc, 180, 90); // top left

      // top right
      arc.X = rect.Right - gDiameter;
      path.AddArc(arc, 270, 90);

      // bottom right
      arc.Y = rect.Bottom - gDiameter;
      path.AddArc(arc, 0, 90);

      // bottom left
      arc.X = rect.Left;
      path.AddArc(arc, 90, 90);

      // Closing the figure adds the left edge from the bottom-left arc back to the start.
      path.CloseFigure();
      return path;
    }
  }
}

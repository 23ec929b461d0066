/*
 * Shared drawing helpers for the toolbar renderer: a builder for small rounded-rectangle paths,
 * and draw and fill wrappers that switch a Graphics to anti-aliased, half-pixel-offset rendering
 * for one call and then restore the previous modes.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal static class RenderingTools
    {
        public static void DrawPath(Graphics graphics, Pen pen, GraphicsPath path)
        {
            var oldSmoothingMode = graphics.SmoothingMode;
            var oldOffsetMode = graphics.PixelOffsetMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            graphics.DrawPath(pen, path);
            graphics.SmoothingMode = oldSmoothingMode;
            graphics.PixelOffsetMode = oldOffsetMode;
        }

        public static void FillPath(Graphics graphics, Brush brush, GraphicsPath path)
        {
            var oldSmoothingMode = graphics.SmoothingMode;
            var oldOffsetMode = graphics.PixelOffsetMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;
            graphics.FillPath(brush, path);
            graphics.SmoothingMode = oldSmoothingMode;
            graphics.PixelOffsetMode = oldOffsetMode;
        }

        /// <summary>
        /// Builds a closed path from four 90-degree corner arcs, each drawn in a 4x4 square, so the
        /// corner radius is 2. GraphicsPath joins consecutive arcs with straight edges. The caller
        /// owns the returned path and must dispose it.
        /// </summary>
        public static GraphicsPath CreateRoundedRect(Rectangle rect)
        {
            var curveRect = new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
            int edgeSize = 4;

            var diameter = edgeSize;
            var arcSize = new Size(diameter, diameter);
            var arcRect = new Rectangle(curveRect.Location, arcSize);

            var path = new GraphicsPath();

            // Trace for rect (1,1,22,20): Right is 23 and Bottom is 21, so the arcs sit at (1,1),
            // then X=19, then Y=17, then back at X=1.
            path.AddArc(arcRect, 180, 90);

            arcRect.X = curveRect.Right - diameter;
            path.AddArc(arcRect, 270, 90);

            arcRect.Y = curveRect.Bottom - diameter;
            path.AddArc(arcRect, 0, 90);

            arcRect.X = curveRect.Left;
            path.AddArc(arcRect, 90, 90);

            // CloseFigure draws the left edge from the bottom-left arc back to the start of the
            // first arc.
            path.CloseFigure();

            return path;
        }
    }
}

/*
 * Draws ellipse and rounded-rectangle borders on a GcGraphics surface for report shapes, including
 * a double-line style that the surface cannot draw directly. For that style, the double-line
 * methods split the pen width into two thin strokes and a gap. They draw the outer shape, then
 * shrink the bounds and draw again; for rectangles the corner radii also shrink, via InnerEdge.
 * Other line styles pass straight through with a converted dash style. Rounded rectangles go
 * through DrawRoundRect, which draws a plain rectangle when no corner is rounded and otherwise
 * builds a closed path with CreateRoundPath.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
    using Document = GrapeCity.Documents.Drawing;

    internal static class GcGraphicsExtensions
    {
        public static void DrawEllipseDoubleLine(this GcGraphics graphic, System.Drawing.RectangleF bounds, Color color, float width, LineStyle style)
        {
            if (style == LineStyle.Double)
            {
                // Worked example for width 7: each stroke is (7+1)/3 = 2 and the gap is 7-2-2 = 3,
                // so the inner ellipse is inset by 5 on every side. A width below 2 gives one
                // stroke of width 1 and no gap.
                int iWidth = (int)width;
                int maxLineWidth = Math.Max((iWidth + 1) / 3, 1);
                int clearWidth = Math.Max(iWidth - maxLineWidth - maxLineWidth, 0);
                width = maxLineWidth;
                graphic.DrawEllipse(bounds, color, width, Document.DashStyle.Solid);
                // A width under 2 leaves no room for a second stroke, so only the outer ellipse is
                // drawn.
                if (iWidth > 1)
                {
                    bounds.Inflate(-maxLineWidth - clearWidth, -maxLineWidth - clearWidth);
                    graphic.DrawEllipse(bounds, color, width, Document.DashStyle.Solid);
                }
            }
            else
            {
                // The line style maps to a pen style by its numeric value through a byte cast, and
                // that pen style is then converted to the surface's dash style.
                graphic.DrawEllipse(bounds, color, width, ((GrapeCity.ActiveReports.Document.Section.PenStyles)(byte)style).ToGcDoc());
            }
        }
        public static void DrawRoundRectDoubleLine(this GcGraphics graphic, System.Drawing.RectangleF bounds, Color color, float width, LineStyle style, CornerRadii radius, float resolution)
        {
            if (style == LineStyle.Double)
            {
                int iWidth = (int)width;
                // Same split as the ellipse case: for width 4, each stroke is 5/3 = 1 and the gap
                // is 4-1-1 = 2.
                int maxLineWidth = Math.Max((iWidth + 1) / 3, 1);
                int clearWidth = Math.Max(iWidth - maxLineWidth - maxLineWidth, 0);
                width = maxLineWidth;
                graphic.DrawRoundRect(bounds, color, width, Document.DashStyle.Solid, radius, resolution);
                if (iWidth > 1)
                {
                    bounds.Inflate(-maxLineWidth - clearWidth, -maxLineWidth - clearWidth);
                    // Inner radii shrink so the inner outline stays roughly parallel to the outer
                    // one, while square corners (radius 0) stay square.
                    radius.TopLeft = InnerEdge(radius.TopLeft, maxLineWidth);
                    radius.TopRight = InnerEdge(radius.TopRight, maxLineWidth);
                    radius.BottomRight = InnerEdge(radius.BottomRight, maxLineWidth);
                    radius.BottomLeft = InnerEdge(radius.BottomLeft, maxLineWidth);
                    graphic.DrawRoundRect(bounds, color, width, Document.DashStyle.Solid, radius, resolution);
                }
            }
            else
            {
                graphic.DrawRoundRect(bounds, color, width, ((GrapeCity.ActiveReports.Document.Section.PenStyles)(byte)style).ToGcDoc(), radius, resolution);
            }
        }

        public static void DrawRoundRect(this GcGraphics graphic, RectangleF bounds, Color color, float width, DashStyle dashStyle, CornerRadii radius, float resolution)
        {
            float halfWidth = 1;
            // Insets the bounds by half a unit on each side whatever the pen width, so a 100-wide
            // rectangle becomes 99 wide and starts 0.5 further in.
            bounds.Inflate(-halfWidth * .5f, -halfWidth * .5f);

            // When no corner is rounded, a plain rectangle is drawn and no path is built.
            if (radius.TopLeft == 0 && radius.TopRight == 0 && radius.BottomRight == 0 && radius.BottomLeft == 0)
            {
                graphic.DrawRectangle(bounds, color, width, dashStyle);
            }
            else
            {
                // The path is disposed right after drawing, because CreateRoundPath leaves
                // ownership of the path it returns with its caller.
                using (var r = CreateRoundPath(graphic, bounds, radius, resolution))
                {
                    graphic.DrawPath(r, color, width, dashStyle);
                }
            }
        }

        /// <summary>
        /// Builds a closed figure clockwise, starting on the top edge just left of the top-right
        /// corner. Each corner is a quadratic Bezier whose control point is the bounds corner
        /// itself, which approximates a circular arc rather than matching it. Each radius is used
        /// as both width and height of its corner.
        /// </summary>
        public static IPath CreateRoundPath(this GcGraphics graphic, RectangleF bounds, CornerRadii radius, float resolution)
        {
            var tl = new SizeF(radius.TopLeft, radius.TopLeft);
            var tr = new SizeF(radius.TopRight, radius.TopRight);
            var br = new SizeF(radius.BottomRight, radius.BottomRight);
            var bl = new SizeF(radius.BottomLeft, radius.BottomLeft);
            IPath p = graphic.CreatePath();

            p.BeginFigure(new PointF(bounds.Right - tr.Width, bounds.Top));
            // A corner whose radius is not above resolution gets no curve; the next line then runs
            // straight from the previous point, cutting a small diagonal across that corner.
            if (tr.Width > resolution && tr.Height > resolution)
                p.AddQuadraticBezier(new PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Top + tr.Height));
            p.AddLine(new PointF(bounds.Right, bounds.Bottom - br.Height));

            if (br.Width > resolution && br.Height > resolution)
                p.AddQuadraticBezier(new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Right - br.Width, bounds.Bottom));
            p.AddLine(new PointF(bounds.Left + bl.Width, bounds.Bottom));

            if (bl.Width > resolution && bl.Height > resolution)
                p.AddQuadraticBezier(new PointF(bounds.Left, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom - bl.Height));
            p.AddLine(new PointF(bounds.Left, bounds.Top + tl.Height));

            if (tl.Width > resolution && tl.Height > resolution)
                p.AddQuadraticBezier(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Left + tl.Width, bounds.Top));
            // Closing the figure adds the top edge back to the starting point.
            p.EndFigure(FigureEnd.Close);

            return p;
        }

        /// <summary>
        /// Example: outer 10 and width 2 give max(10-4, 1) = 6, while outer 3 and width 2 give
        /// max(-1, 1) = 1, so a rounded corner never turns square.
        /// </summary>
        private static int InnerEdge(int outer, int width)
        {
            if (outer == 0)
                return 0;
            return Math.Max(outer - width * 2, width / 2);
        }
    }
}

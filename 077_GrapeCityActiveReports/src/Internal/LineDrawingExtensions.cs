/*
 * Draws ellipse and rounded-rectangle outlines on a GcGraphics surface, including a double-line
 * style built from two thinner concentric strokes. The double-line methods work out the stroke and
 * gap from the integer stroke width, draw the outer shape, then shrink the rectangle and, for
 * rounded rectangles, the corner radii before drawing the inner shape. DrawRoundRect falls back to
 * a plain rectangle when every radius is zero; otherwise it builds a path with CreateRoundPath and
 * disposes it after drawing.
 */
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class LineDrawingExtensions
    {
        public static void DrawEllipseDoubleLine(this GcGraphics graphics, RectangleF rect, Color strokeColor, float strokeWidth,
            LineStyle lineStyle)
        {
            if (lineStyle == LineStyle.Double)
            {
                // The width is truncated to an integer. Each of the two lines gets about a third
                // (w, at least 1), and the gap mt takes what remains; for example, t = 6 gives w =
                // 2 and mt = 2.
                var t = (int)strokeWidth;
                int w = Math.Max((t + 1) / 3, 1);
                int mt = Math.Max(t - w - w, 0);
                strokeWidth = w;

                graphics.DrawEllipse(rect, strokeColor, strokeWidth, DashStyle.Solid);
                // A width of 1 or less leaves no room for a gap, so only the outer line is drawn.
                if (t > 1)
                {
                    // Negative inflation moves every side inward by one line plus the gap; for t =
                    // 6 that is 4 units per side.
                    rect.Inflate(-w - mt, -w - mt);
                    graphics.DrawEllipse(rect, strokeColor, strokeWidth, DashStyle.Solid);
                }
            }
            else
            {
                // The LineStyle value is reinterpreted as a PenStyles value by its number before
                // it is mapped to a dash style.
                graphics.DrawEllipse(rect, strokeColor, strokeWidth, ((PenStyles)lineStyle).ToGcDoc());
            }
        }

        public static void DrawRoundRectDoubleLine(this GcGraphics graphics, RectangleF rect, Color strokeColor, float strokeWidth,
            LineStyle lineStyle, CornerRadii r, float margin)
        {
            if (lineStyle == LineStyle.Double)
            {
                var t = (int)strokeWidth;
                int w = Math.Max((t + 1) / 3, 1);
                int mt = Math.Max(t - w - w, 0);
                strokeWidth = w;

                DrawRoundRect(graphics, rect, strokeColor, strokeWidth, DashStyle.Solid, r, margin);
                if (t > 1)
                {
                    rect.Inflate(-w - mt, -w - mt);
                    // These assignments change the CornerRadii object the caller passed in, not a
                    // copy.
                    r.TopLeft = InnerEdge(r.TopLeft, w);
                    r.TopRight = InnerEdge(r.TopRight, w);
                    r.BottomRight = InnerEdge(r.BottomRight, w);
                    r.BottomLeft = InnerEdge(r.BottomLeft, w);
                    DrawRoundRect(graphics, rect, strokeColor, strokeWidth, DashStyle.Solid, r, margin);
                }
            }
            else
            {
                DrawRoundRect(graphics, rect, strokeColor, strokeWidth, ((PenStyles)lineStyle).ToGcDoc(), r, margin);
            }
        }

        public static void DrawRoundRect(this GcGraphics graphics, RectangleF rect, Color strokeColor, float strokeWidth,
            DashStyle dashStyle, CornerRadii r, float margin)
        {
            if (r.TopLeft == 0 && r.TopRight == 0 && r.BottomRight == 0 && r.BottomLeft == 0)
            {
                graphics.DrawRectangle(rect, strokeColor, strokeWidth, dashStyle);
                return;
            }

            // The path is disposed here; callers of CreateRoundPath own the path they get back.
            using (var path = CreateRoundPath(graphics, rect, r, margin))
            {
                graphics.DrawPath(path, strokeColor, strokeWidth, dashStyle);
            }
        }

        public static IPath CreateRoundPath(this GcGraphics graphics, RectangleF rect, CornerRadii r, float margin)
        {
            var topLeft = new SizeF(r.TopLeft, r.TopLeft);
            var topRight = new SizeF(r.TopRight, r.TopRight);
            var bottomRight = new SizeF(r.BottomRight, r.BottomRight);
            var bottomLeft = new SizeF(r.BottomLeft, r.BottomLeft);

            var path = graphics.CreatePath();
            // The figure starts on the top edge where the top-right corner begins and runs
            // clockwise: right edge, bottom edge, left edge.
            path.BeginFigure(new PointF(rect.Right - topRight.Width, rect.Top));

            // A corner whose radius is not greater than margin gets no curve. The next straight
            // line then runs from the previous point and cuts across that corner, or meets in a
            // square corner when the radius is 0.
            if (topRight.Width > margin && topRight.Height > margin)
            {
                // The quadratic Bezier uses the rectangle's corner point as its control point,
                // which gives a rounded rather than circular-arc corner.
                path.AddQuadraticBezier(new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Top + topRight.Height));
            }

            path.AddLine(new PointF(rect.Right, rect.Bottom - bottomRight.Height));

            if (bottomRight.Width > margin && bottomRight.Height > margin)
            {
                path.AddQuadraticBezier(new PointF(rect.Right, rect.Bottom), new PointF(rect.Right - bottomRight.Width, rect.Bottom));
            }

            path.AddLine(new PointF(rect.Left + bottomLeft.Width, rect.Bottom));

            if (bottomLeft.Width > margin && bottomLeft.Height > margin)
            {
                path.AddQuadraticBezier(new PointF(rect.Left, rect.Bottom), new PointF(rect.Left, rect.Bottom - bottomLeft.Height));
            }

            path.AddLine(new PointF(rect.Left, rect.Top + topLeft.Height));

            if (topLeft.Width > margin && topLeft.Height > margin)
            {
                path.AddQuadraticBezier(new PointF(rect.Left, rect.Top), new PointF(rect.Left + topLeft.Width, rect.Top));
            }

            path.EndFigure(FigureEnd.Closed);

            return path;
        }

        /// <summary>
        /// A zero radius stays zero so square corners stay square. Otherwise the radius shrinks by
        /// twice the line width, but no lower than half of it; for example, 10 with w = 2 gives 6,
        /// and 3 with w = 2 gives 1.
        /// </summary>
        private static int InnerEdge(int value, int offset)
        {
            return value == 0 ? 0 : Math.Max(value - offset * 2, (offset / 2));
        }
    }
}

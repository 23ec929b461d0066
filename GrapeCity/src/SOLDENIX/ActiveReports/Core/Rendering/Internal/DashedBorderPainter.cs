/*
 * Draws one side of a box border as a dashed line whose stroke lies inside the box edge.
 * BorderRenderer2 passes the endpoints of a side's outer edge. DrawBorder takes that side's width
 * and color from the BoxStyle arrays and builds a dashed pen. It then looks up a per-side function
 * in the shared actions table that moves the line inward by half the pen width before drawing.
 * DottedBorderPainter reuses the same table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Class responsible for drawing dashes borders
    /// </summary>
    internal class DashedBorderPainter : IBorderRenderer
    {
        /// <summary>
        /// Collection of border drawing actions.
        /// </summary>
        protected static readonly Dictionary<BoxSide, Func<PointF, PointF, float, Tuple<PointF, PointF>>> actions;
        /// <summary>
        /// The table is filled once for the type; a side that is not one of these four keys makes
        /// the lookup in DrawBorder throw KeyNotFoundException.
        /// </summary>
        static DashedBorderPainter()
        {
            actions = new Dictionary<BoxSide, Func<PointF, PointF, float, Tuple<PointF, PointF>>>();
            actions.Add(BoxSide.Left, InsetLeft);
            actions.Add(BoxSide.Right, InsetRight);
            actions.Add(BoxSide.Top, InsetTop);
            actions.Add(BoxSide.Bottom, InsetBottom);
        }

        /// <summary>
        /// Method draws dashed border line
        /// </summary>
        /// <param name="box">Box.</param>
        /// <param name="p1">First vertex vertically</param>
        /// <param name="p2">Second vertex vertically</param>
        /// <param name="canvas">Destination drawing canvas.</param>
        /// <param name="boxSide">Side of the box on which to draw</param>
        public virtual void DrawBorder(BoxStyle box, PointF p1, PointF p2, IDrawingCanvas canvas, BoxSide boxSide)
        {
            var lineWidth = box.borderWidths[(int)boxSide];
            var color = box.borderColors[(int)boxSide];
            using (var pen = canvas.CreatePen(color))
            {
                pen.DashStyle = PenStyleEx.Dash;
                pen.Width = lineWidth;

                // The pen stroke is centered on the line, so shifting the line inward by half the
                // width keeps the whole stroke inside the rectangle.
                var vertices = actions[boxSide](p1, p2, lineWidth);
                canvas.DrawLine(pen, vertices.Item1, vertices.Item2);
            }
        }

        /// <summary>
        /// PointF is a struct, so p1 and p2 are local copies. For example, width 4 at a left edge
        /// of X=10 moves the line to X=12, so the stroke spans 10 to 14; p2 takes the same X so the
        /// line stays vertical.
        /// </summary>
        protected static Tuple<PointF, PointF> InsetLeft(PointF p1, PointF p2, float lineWidth)
        {
            p1.X += lineWidth / 2f;
            p2.X = p1.X;
            return new(p1, p2);
        }

        protected static Tuple<PointF, PointF> InsetRight(PointF p1, PointF p2, float lineWidth)
        {
            p1.X -= lineWidth / 2f;
            p2.X = p1.X;
            return new(p1, p2);
        }

        protected static Tuple<PointF, PointF> InsetTop(PointF p1, PointF p2, float lineWidth)
        {
            p1.Y += lineWidth / 2f;
            p2.Y = p1.Y;
            return new(p1, p2);
        }

        protected static Tuple<PointF, PointF> InsetBottom(PointF p1, PointF p2, float lineWidth)
        {
            p1.Y -= lineWidth / 2f;
            p2.Y = p1.Y;
            return new(p1, p2);
        }
    }
}

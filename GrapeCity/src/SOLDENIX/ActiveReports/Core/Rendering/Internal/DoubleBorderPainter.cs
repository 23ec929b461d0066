/*
 * Draws one border side as two parallel filled strips with a gap between them. DrawBorder raises
 * the side's width to at least 3, takes 35% of it as the strip thickness, and calls a per-side
 * function from the actions table. That function returns two four-point polygons: an outer strip
 * from the edge to 35% of the width and an inner strip from 65% to the full width. The ends of
 * each strip are slanted by the widths of the two neighbouring sides, so strips on adjacent sides
 * meet along a diagonal. Both polygons are filled with one solid brush in the side's color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Class responsible for drawing double borders
    /// </summary>
    internal class DoubleBorderPainter : IBorderRenderer
    {
        private static readonly Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, float, Tuple<PointF[], PointF[]>>> actions;
        static DoubleBorderPainter()
        {
            actions = new Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, float, Tuple<PointF[], PointF[]>>>();
            actions.Add(BoxSide.Left, LeftBoderAction);
            actions.Add(BoxSide.Right, RightBoderAction);
            actions.Add(BoxSide.Top, TopBoderAction);
            actions.Add(BoxSide.Bottom, BottomBoderAction);
        }
        /// <summary>
        /// Creates double border (two neighbour polygons) drawing method.
        /// </summary>
        /// <param name="box">Box.</param>
        /// <param name="p1">First vertex vertically</param>
        /// <param name="p2">Second vertex vertically</param>
        /// <param name="canvas">Destination drawing canvas.</param>
        /// <param name="boxSide">Side of the box on which to draw</param>
        public void DrawBorder(BoxStyle box, PointF p1, PointF p2, IDrawingCanvas canvas, BoxSide boxSide)
        {
            var lineWidth = box.borderWidths[(int)boxSide];
            // Widths below 3 are raised to 3 so the strips and the gap keep a usable size: width 1
            // becomes 3, which gives strips of 1.05 and a gap of 0.9. Only this side's width is
            // raised; the neighbouring widths used for the slanted ends are read unchanged from
            // the box.
            if (lineWidth < 3)
            {
                lineWidth = 3;
            }

            // With width 10, measured inward from the edge, the outer strip covers 0 to 3.5, the
            // gap (lineWidth * 0.3 in the action functions) covers 3.5 to 6.5, and the inner strip
            // covers 6.5 to 10.
            float borderLineSize = (float)(lineWidth * 0.35);

            // Calculates the coordinates for border drawing
            var vertices = actions[boxSide].Invoke(box, p1, p2, lineWidth, borderLineSize);

            // Constructs brush for border drawing
            using (var brush = canvas.CreateSolidBrush(box.borderColors[(int)boxSide]))
            {
                // Each array lists its points around the strip's boundary: edge-side start,
                // far-side start, far-side end, edge-side end.
                canvas.FillPolygon(brush, vertices.Item1);
                canvas.FillPolygon(brush, vertices.Item2);
            }
        }

        /// <summary>
        /// For the left side, p1 is the top end and p2 the bottom end at the same X, and the strips
        /// grow toward +X. The top ends are moved down by the matching fraction of borderWidths[0]
        /// and the bottom ends up by that of borderWidths[2], the widths BorderRenderer2 checks for
        /// the top and bottom sides, so each strip corner lies on the diagonal toward the adjacent
        /// side.
        /// </summary>
        private static Tuple<PointF[], PointF[]> LeftBoderAction(BoxStyle box, PointF p1, PointF p2, float lineWidth, float borderLineSize)
        {
            var leftBorderTriangle = new PointF[4];
            var rightBorderTriangle = new PointF[4];

            leftBorderTriangle[0].X = p1.X;
            leftBorderTriangle[0].Y = p1.Y;
            leftBorderTriangle[1].X = p1.X + borderLineSize;
            leftBorderTriangle[1].Y = p1.Y + (float)(box.borderWidths[0] * 0.35);
            leftBorderTriangle[2].X = p2.X + borderLineSize;
            leftBorderTriangle[2].Y = p2.Y - (float)(box.borderWidths[2] * 0.35);
            leftBorderTriangle[3].X = p2.X;
            leftBorderTriangle[3].Y = p2.Y;

            // borderLoggedWidth is the gap, so the inner strip starts at borderLineSize plus the
            // gap, which is 0.65 of the width and matches the 0.65 used for the neighbour offsets.
            float borderLoggedWidth = (float)(lineWidth * 0.3);
            rightBorderTriangle[0].X = p1.X + borderLineSize + borderLoggedWidth;
            rightBorderTriangle[0].Y = p1.Y + (float)(box.borderWidths[0] * 0.65);
            rightBorderTriangle[1].X = p1.X + lineWidth;
            rightBorderTriangle[1].Y = p1.Y + box.borderWidths[0];
            rightBorderTriangle[2].X = p2.X + lineWidth;
            rightBorderTriangle[2].Y = p2.Y - box.borderWidths[2];
            rightBorderTriangle[3].X = p2.X + borderLineSize + borderLoggedWidth;
            rightBorderTriangle[3].Y = p2.Y - (float)(box.borderWidths[2] * 0.65);
            return new Tuple<PointF[], PointF[]>(leftBorderTriangle, rightBorderTriangle);
        }

        /// <summary>
        /// This mirrors the left side: p1 and p2 lie on the right edge, so every X offset is
        /// subtracted to move inward, while the Y offsets at the top and bottom ends match the left
        /// side.
        /// </summary>
        private static Tuple<PointF[], PointF[]> RightBoderAction(BoxStyle box, PointF p1, PointF p2, float lineWidth, float borderLineSize)
        {
            var leftBorderTriangle = new PointF[4];
            var rightBorderTriangle = new PointF[4];

            leftBorderTriangle[0].X = p1.X;
            leftBorderTriangle[0].Y = p1.Y;
            leftBorderTriangle[1].X = p1.X - borderLineSize;
            leftBorderTriangle[1].Y = p1.Y + (float)(box.borderWidths[0] * 0.35);
            leftBorderTriangle[2].X = p2.X - borderLineSize;
            leftBorderTriangle[2].Y = p2.Y - (float)(box.borderWidths[2] * 0.35);
            leftBorderTriangle[3].X = p2.X;
            leftBorderTriangle[3].Y = p2.Y;

            float borderLoggedWidth = (float)(lineWidth * 0.3);
            rightBorderTriangle[0].X = p1.X - borderLineSize - borderLoggedWidth;
            rightBorderTriangle[0].Y = p1.Y + (float)(box.borderWidths[0] * 0.65);
            rightBorderTriangle[1].X = p1.X - lineWidth;
            rightBorderTriangle[1].Y = p1.Y + box.borderWidths[0];
            rightBorderTriangle[2].X = p2.X - lineWidth;
            rightBorderTriangle[2].Y = p2.Y - box.borderWidths[2];
            rightBorderTriangle[3].X = p2.X - borderLineSize - borderLoggedWidth;
            rightBorderTriangle[3].Y = p2.Y - (float)(box.borderWidths[2] * 0.65);
            return new Tuple<PointF[], PointF[]>(leftBorderTriangle, rightBorderTriangle);
        }

        /// <summary>
        /// For the top side, p1 is the left end and p2 the right end, the strips grow toward +Y,
        /// and the ends are slanted by borderWidths[3] on the left and borderWidths[1] on the
        /// right. For example, p1=(0,0), p2=(100,0) and all widths 10 give an outer strip
        /// (0,0),(3.5,3.5),(96.5,3.5),(100,0) and an inner strip
        /// (6.5,6.5),(10,10),(90,10),(93.5,6.5).
        /// </summary>
        private static Tuple<PointF[], PointF[]> TopBoderAction(BoxStyle box, PointF p1, PointF p2, float lineWidth, float borderLineSize)
        {
            PointF[] leftBorderTriangle = new PointF[4];
            PointF[] rightBorderTriangle = new PointF[4];
            leftBorderTriangle[0].X = p1.X;
            leftBorderTriangle[0].Y = p1.Y;
            leftBorderTriangle[1].X = p1.X + (float)(box.borderWidths[3] * 0.35);
            leftBorderTriangle[1].Y = p1.Y + borderLineSize;
            leftBorderTriangle[2].X = p2.X - (float)(box.borderWidths[1] * 0.35);
            leftBorderTriangle[2].Y = p2.Y + borderLineSize;
            leftBorderTriangle[3].X = p2.X;
            leftBorderTriangle[3].Y = p2.Y;

            float borderLoggedWidth = (float)(lineWidth * 0.3);
            rightBorderTriangle[0].X = p1.X + (float)(box.borderWidths[3] * 0.65);
            rightBorderTriangle[0].Y = p1.Y + borderLineSize + borderLoggedWidth;
            rightBorderTriangle[1].X = p1.X + (float)box.borderWidths[3];
            rightBorderTriangle[1].Y = p1.Y + lineWidth;
            rightBorderTriangle[2].X = p2.X - box.borderWidths[1];
            rightBorderTriangle[2].Y = p2.Y + lineWidth;
            rightBorderTriangle[3].X = p2.X - (float)(box.borderWidths[1] * 0.65);
            rightBorderTriangle[3].Y = p2.Y + borderLineSize + borderLoggedWidth;
            return new Tuple<PointF[], PointF[]>(leftBorderTriangle, rightBorderTriangle);
        }

        /// <summary>
        /// This matches the top side with every Y offset subtracted, since p1 and p2 lie on the
        /// bottom edge and the strips grow upward.
        /// </summary>
        private static Tuple<PointF[], PointF[]> BottomBoderAction(BoxStyle box, PointF p1, PointF p2, float lineWidth, float borderLineSize)
        {
            PointF[] leftBorderTriangle = new PointF[4];
            PointF[] rightBorderTriangle = new PointF[4];

            leftBorderTriangle[0].X = p1.X;
            leftBorderTriangle[0].Y = p1.Y;
            leftBorderTriangle[1].X = p1.X + (float)(box.borderWidths[3] * 0.35);
            leftBorderTriangle[1].Y = p1.Y - borderLineSize;
            leftBorderTriangle[2].X = p2.X - (float)(box.borderWidths[1] * 0.35);
            leftBorderTriangle[2].Y = p2.Y - borderLineSize;
            leftBorderTriangle[3].X = p2.X;
            leftBorderTriangle[3].Y = p2.Y;

            float borderLoggedWidth = (float)(lineWidth * 0.3);
            rightBorderTriangle[0].X = p1.X + (float)(box.borderWidths[3] * 0.65);
            rightBorderTriangle[0].Y = p1.Y - borderLineSize - borderLoggedWidth;
            rightBorderTriangle[1].X = p1.X + (float)box.borderWidths[3];
            rightBorderTriangle[1].Y = p1.Y - lineWidth;
            rightBorderTriangle[2].X = p2.X - box.borderWidths[1];
            rightBorderTriangle[2].Y = p2.Y - lineWidth;
            rightBorderTriangle[3].X = p2.X - (float)(box.borderWidths[1] * 0.65);
            rightBorderTriangle[3].Y = p2.Y - borderLineSize - borderLoggedWidth;
            return new Tuple<PointF[], PointF[]>(leftBorderTriangle, rightBorderTriangle);
        }
    }
}

/*
 * Draws one side of a box border as a single filled four-point polygon in that side's own color.
 * DrawBorder reads the side's width and color by its integer index, calls the geometry function
 * registered for the side in the static actions table, and fills the result. Subclasses override
 * DrawBorder to change only the color, reusing the table.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    class BorderRendererBase : IBorderRenderer
    {
        /// <summary>
        /// One entry per BoxSide. An unlisted side throws KeyNotFoundException in DrawBorder.
        /// </summary>
        protected static readonly Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, PointF[]>> actions;
        static BorderRendererBase()
        {
            actions = new Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, PointF[]>>();
            actions.Add(BoxSide.Left, FlatLeftPoints);
            actions.Add(BoxSide.Right, FlatRightPoints);
            actions.Add(BoxSide.Top, FlatTopPoints);
            actions.Add(BoxSide.Bottom, FlatBottomPoints);
        }
        public virtual void DrawBorder(BoxStyle pseudoBorderInfo, PointF start, PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, BoxSide side)
        {
            var width = pseudoBorderInfo.borderWidths[(int)side];
            // There is no check that all sides share a color, so each side keeps its own color,
            // unlike the subclasses that substitute gray.
            var color = pseudoBorderInfo.borderColors[(int)side];
            var points = actions[side].Invoke(pseudoBorderInfo, start, end, width);
            using (var brush = canvas.CreateSolidBrush(color))
            {
                canvas.FillPolygon(brush, points);
            }
        }
        /// <summary>
        /// A trapezoid whose inner edge is shortened by the neighbouring widths, which angles the
        /// corners. Example: start (0,0), end (0,100), width 4, borderWidths[0]=2 and [2]=6 give
        /// (0,0),(4,2),(4,94),(0,100).
        /// </summary>
        protected static PointF[] FlatLeftPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points = new PointF[4];
            points[0].X = start.X;
            points[0].Y = start.Y;
            points[1].X = start.X + width;
            points[1].Y = start.Y + pseudoBorderInfo.borderWidths[0];
            points[2].X = end.X + width;
            points[2].Y = end.Y - pseudoBorderInfo.borderWidths[2];
            points[3].X = end.X;
            points[3].Y = end.Y;

            return points;
        }
        /// <summary>
        /// Same shape as the left side, but it extends toward negative X from the start–end line.
        /// </summary>
        protected static PointF[] FlatRightPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points = new PointF[4];
            points[0].X = start.X;
            points[0].Y = start.Y;
            points[1].X = start.X - width;
            points[1].Y = start.Y + pseudoBorderInfo.borderWidths[0];
            points[2].X = end.X - width;
            points[2].Y = end.Y - pseudoBorderInfo.borderWidths[2];
            points[3].X = end.X;
            points[3].Y = end.Y;

            return points;
        }
        /// <summary>
        /// Extends toward positive Y, inset at the start by borderWidths[3] and at the end by
        /// borderWidths[1].
        /// </summary>
        protected static PointF[] FlatTopPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points = new PointF[4];
            points[0].X = start.X;
            points[0].Y = start.Y;
            points[1].X = start.X + pseudoBorderInfo.borderWidths[3];
            points[1].Y = start.Y + width;
            points[2].X = end.X - pseudoBorderInfo.borderWidths[1];
            points[2].Y = end.Y + width;
            points[3].X = end.X;
            points[3].Y = end.Y;

            return points;
        }
        /// <summary>
        /// Extends toward negative Y, with the same insets as the top side.
        /// </summary>
        protected static PointF[] FlatBottomPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points = new PointF[4];
            points[0].X = start.X;
            points[0].Y = start.Y;
            points[1].X = start.X + pseudoBorderInfo.borderWidths[3];
            points[1].Y = start.Y - width;
            points[2].X = end.X - pseudoBorderInfo.borderWidths[1];
            points[2].Y = end.Y - width;
            points[3].X = end.X;
            points[3].Y = end.Y;

            return points;
        }
    }
}

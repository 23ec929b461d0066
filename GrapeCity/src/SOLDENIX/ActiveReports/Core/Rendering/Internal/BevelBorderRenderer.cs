/*
 * Draws one side of a bevel-style box border as two adjacent four-point polygons, each half the
 * stroke width, shaded differently. DrawBorder takes the side's width and color from the shared
 * BoxStyle arrays, looks up the side's geometry function in the static actions table, and fills
 * the two polygons in order. The geometry functions also read neighbouring sides' widths, so
 * corners are cut at an angle where sides meet. Subclasses reuse the table and geometry and change
 * only the colors.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    class BevelBorderRenderer : IBorderRenderer
    {
        /// <summary>
        /// Maps each of the four sides to its geometry function. Item1 is the half strip on the
        /// start–end line, and Item2 is the half offset further in. A side missing from the table
        /// throws KeyNotFoundException in DrawBorder.
        /// </summary>
        protected static readonly Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, Tuple<PointF[], PointF[]>>> actions;
        static BevelBorderRenderer()
        {
            actions = new Dictionary<BoxSide, Func<BoxStyle, PointF, PointF, float, Tuple<PointF[], PointF[]>>>();
            actions.Add(BoxSide.Left, BevelLeftPoints);
            actions.Add(BoxSide.Right, BevelRightPoints);
            actions.Add(BoxSide.Top, BevelTopPoints);
            actions.Add(BoxSide.Bottom, BevelBottomPoints);
        }
        public virtual void DrawBorder(BoxStyle pseudoBorderInfo, PointF start, PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, BoxSide side)
        {
            // Width and color are indexed by the side's integer value, so BoxSide values must line
            // up with the order of borderWidths and borderColors.
            var width = pseudoBorderInfo.borderWidths[(int)side];
            var color = pseudoBorderInfo.borderColors[(int)side];
            // When the four sides do not all share one color, every side falls back to Color.Gray.
            // Color.Equals also compares names, so a named color and the same ARGB value built
            // from numbers count as different.
            color = pseudoBorderInfo.borderColors.All(x => x.Equals(color)) ? color : Color.Gray;
            // The pen only carries the current color between the two fills; nothing is stroked
            // with it.
            using (var pen = canvas.CreatePen(color))
            {
                // The second shade is the result of BorderPainter.DarkenColor with factor 0.45 of
                // the chosen color.
                var changeColor = BorderPainter.DarkenColor(0.45, color);
                // Left and Top put the darker shade on the Item1 half and the base color on Item2;
                // Right and Bottom swap them.
                pen.Color = side == BoxSide.Left || side == BoxSide.Top ? changeColor : color;
                var points = actions[side].Invoke(pseudoBorderInfo, start, end, width);
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    canvas.FillPolygon(brush, points.Item1);
                }

                pen.Color = side == BoxSide.Left || side == BoxSide.Top ? color : changeColor;
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    canvas.FillPolygon(brush, points.Item2);
                }
            }
        }
        /// <summary>
        /// Example: start (0,0), end (0,100), width 4, with borderWidths[0]=2 and [2]=2. Item1 is
        /// (0,0),(2,0),(2,99),(0,100) and Item2 is (2,1),(4,1),(4,98),(2,99). The end Y moves up by
        /// the [2] width, halved for the first half, to form the lower corner.
        /// </summary>
        protected static Tuple<PointF[], PointF[]> BevelLeftPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points1 = new PointF[4];
            PointF[] points2 = new PointF[4];

            points1[0].X = start.X;
            points1[0].Y = start.Y;
            points1[1].X = start.X + width / 2;
            points1[1].Y = start.Y;
            points1[2].X = end.X + width / 2;
            points1[2].Y = end.Y - pseudoBorderInfo.borderWidths[2] / 2;
            points1[3].X = end.X;
            points1[3].Y = end.Y;

            points2[0].X = start.X + width / 2;
            points2[0].Y = start.Y + pseudoBorderInfo.borderWidths[0] / 2;
            points2[1].X = start.X + width;
            points2[1].Y = points2[0].Y;
            points2[2].X = end.X + width;
            points2[2].Y = end.Y - pseudoBorderInfo.borderWidths[2];
            points2[3].X = end.X + width / 2;
            points2[3].Y = end.Y - pseudoBorderInfo.borderWidths[2] / 2;

            return new Tuple<PointF[], PointF[]>(points1, points2);
        }
        /// <summary>
        /// Mirrors the left side toward negative X. Here the first half already steps down by half
        /// of borderWidths[0] at its start corner.
        /// </summary>
        protected static Tuple<PointF[], PointF[]> BevelRightPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points1 = new PointF[4];
            PointF[] points2 = new PointF[4];

            points1[0].X = start.X;
            points1[0].Y = start.Y;
            points1[1].X = start.X - width / 2;
            points1[1].Y = start.Y + pseudoBorderInfo.borderWidths[0] / 2;
            points1[2].X = end.X - width / 2;
            points1[2].Y = end.Y;
            points1[3].X = end.X;
            points1[3].Y = end.Y;

            points2[0].X = start.X - width / 2;
            points2[0].Y = start.Y + pseudoBorderInfo.borderWidths[0] / 2;
            points2[1].X = start.X - width;
            points2[1].Y = start.Y + pseudoBorderInfo.borderWidths[0];
            points2[2].X = end.X - width;
            points2[2].Y = end.Y - pseudoBorderInfo.borderWidths[2] / 2;
            points2[3].X = end.X - width / 2;
            points2[3].Y = end.Y - pseudoBorderInfo.borderWidths[2] / 2;

            return new Tuple<PointF[], PointF[]>(points1, points2);
        }
        /// <summary>
        /// Offsets toward positive Y. The X insets come from borderWidths[3] at the start and
        /// borderWidths[1] at the end; in the Item1 half only the end is inset, by half of
        /// borderWidths[1].
        /// </summary>
        protected static Tuple<PointF[], PointF[]> BevelTopPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points1 = new PointF[4];
            PointF[] points2 = new PointF[4];

            points1[0].X = start.X;
            points1[0].Y = start.Y;
            points1[1].X = start.X;
            points1[1].Y = start.Y + width / 2;
            points1[2].X = end.X - pseudoBorderInfo.borderWidths[1] / 2;
            points1[2].Y = end.Y + width / 2;
            points1[3].X = end.X;
            points1[3].Y = end.Y;

            points2[0].X = start.X + pseudoBorderInfo.borderWidths[3] / 2;
            points2[0].Y = start.Y + width / 2;
            points2[1].X = points2[0].X;
            points2[1].Y = start.Y + width;
            points2[2].X = end.X - pseudoBorderInfo.borderWidths[1];
            points2[2].Y = end.Y + width;
            points2[3].X = end.X - pseudoBorderInfo.borderWidths[1] / 2;
            points2[3].Y = end.Y + width / 2;

            return new Tuple<PointF[], PointF[]>(points1, points2);
        }
        /// <summary>
        /// Offsets toward negative Y, with the end insets taken from borderWidths[3] and
        /// borderWidths[1].
        /// </summary>
        protected static Tuple<PointF[], PointF[]> BevelBottomPoints(BoxStyle pseudoBorderInfo, PointF start, PointF end, float width)
        {
            PointF[] points1 = new PointF[4];
            PointF[] points2 = new PointF[4];

            points1[0].X = start.X;
            points1[0].Y = start.Y;
            points1[1].X = start.X + pseudoBorderInfo.borderWidths[3] / 2;
            points1[1].Y = start.Y - width / 2;
            points1[2].X = end.X;
            points1[2].Y = end.Y - width / 2;
            points1[3].X = end.X;
            points1[3].Y = end.Y;

            points2[0].X = start.X + pseudoBorderInfo.borderWidths[3] / 2;
            points2[0].Y = start.Y - width / 2;
            points2[1].X = start.X + pseudoBorderInfo.borderWidths[3];
            points2[1].Y = start.Y - width;
            points2[2].X = end.X - pseudoBorderInfo.borderWidths[1] / 2;
            points2[2].Y = end.Y - width;
            points2[3].X = end.X - pseudoBorderInfo.borderWidths[1] / 2;
            points2[3].Y = end.Y - width / 2;

            return new Tuple<PointF[], PointF[]>(points1, points2);
        }
    }
}

/*
 * Paints the edges of an item's border on an IDrawingCanvas and answers layout questions about
 * rendered items. Each public Draw…Border method picks colors and widths for the requested
 * BorderStyle and calls its private Draw…Line helper once or twice. The helper shifts the stroke
 * by half its width so that the stroke lies wholly on one side of the given points, and it can
 * fill small corner triangles. The helpers for the two-tone styles take their shades from
 * DarkenColor. The layout helpers walk a LayoutBox tree in step with IPageBreakRules children,
 * using status and index ranges, and GetImage turns a name or data URI into an ImageInfo. No state
 * is shared: every pen and brush is created inside a call and disposed there.
 */
#pragma warning disable IDE1006
using GrapeCity.ActiveReports.Drawing;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Draws item borders and inspects the layout state of rendered items.
    /// </summary>
    internal sealed class BorderPainter
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated; every member shown is
        /// static.
        /// </summary>
        private BorderPainter()
        {
        }

        #region Border drawing

        /// <summary>
        /// Draws horizontal border line.
        /// </summary>
        /// <param name="start">Left point of the line.</param>
        /// <param name="end">Right point of the line.</param>
        /// <param name="width">The line thickness.</param>
        /// <param name="color">The line color.</param>
        /// <param name="borderStyle">The line border style.</param>
        /// <param name="canvas">The drawing canvas where to draw the line.</param>
        /// <param name="rightAngle">Indicates whether the line is at the right angle to other lines and the corners at its ends should be filled with the line color.</param>
        internal static void DrawTopBorder(PointF start, PointF end, float width, Color color, BorderStyle borderStyle, IDrawingCanvas canvas, bool rightAngle)
        {
            // The pen starts in the caller's color and is disposed when the switch ends, including
            // on the early returns. Every stroke here lies in the band from start.Y to start.Y +
            // width. The helper always sets end.Y to the current start.Y, so only start.Y
            // positions the line and the caller's end.Y is ignored.
            using (PenEx pen = canvas.CreatePen(color))
            {
                switch (borderStyle)
                {
                    case BorderStyle.Double:
                        {
                            pen.DashStyle = PenStyleEx.Solid;
                            // Below a width of 3 the double style falls back to one solid line of
                            // the full width, with no corner filling. Only from a width of 3 up
                            // can both lines and the gap each be at least 1 unit, since 3 splits
                            // into 1 + 1 + 1.
                            if (width < 3)
                            {
                                DrawTopLine(pen, width, start, end, canvas);
                                return;
                            }

                            // Adding 0.5 before the int cast rounds 30% of the width half-up. A
                            // width of 4 gives 1.7, truncated to 1. A width of 5 gives 2.0, which
                            // stays 2. A width of 10 gives 3.5, truncated to 3. The gap below uses
                            // the same formula, so the gap and the second line always have equal
                            // width.
                            float secondLineWidth = (int)(width * 0.3 + 0.5);
                            if (secondLineWidth < 1) secondLineWidth = 1;
                            float gapWidth = (int)(width * 0.3 + 0.5); // Round the number.
                            if (gapWidth < 1) gapWidth = 1;
                            // The line at the given points takes whatever width is left. For a
                            // width of 10 that is 10 - 3 - 3 = 4. For a width of 5 it is 5 - 2 - 2
                            // = 1.
                            float firstLineWidth = width - secondLineWidth - gapWidth;
                            DrawTopLine(pen, firstLineWidth, start, end, canvas);
                            // Moving past the first line and the gap puts the second line at the
                            // far edge of the band. For a width of 10 at Y = 0, the first line
                            // fills 0..4 and the second fills 7..10.
                            start.Y += firstLineWidth + gapWidth;
                            end.Y = start.Y;
                            // With rightAngle set, the second line is shortened by firstLineWidth
                            // + gapWidth at each end so that it meets the inner lines of the
                            // perpendicular borders. The X comparison makes both ends move toward
                            // the middle whichever way the points are ordered. For start.X 0,
                            // end.X 100 and a width of 10, the second line runs from 7 to 93. No
                            // corner triangles are filled for double lines.
                            if (rightAngle)
                            {
                                if (start.X < end.X)
                                {
                                    start.X += firstLineWidth + gapWidth;
                                    end.X -= firstLineWidth + gapWidth;
                                }
                                else
                                {
                                    start.X -= firstLineWidth + gapWidth;
                                    end.X += firstLineWidth + gapWidth;
                                }
                            }

                            DrawTopLine(pen, secondLineWidth, start, end, canvas);
                        }

                        break;
                    case BorderStyle.Groove:
                        // Groove paints the half at the given points 75% darker and the inner half
                        // in the caller's color.
                        var grooveColor = DarkenColor(0.75, color);
                        pen.Color = grooveColor;
                        // Only a width of exactly 1 takes this single darkened line without corner
                        // fill. Any other width, even a fraction below 1, is split into halves.
                        if (width == 1)
                        {
                            DrawTopLine(pen, 1, start, end, canvas);
                            return;
                        }

                        // The division is in floating point, so a width of 3 splits into 1.5 and
                        // 1.5. The second stroke uses width - half, so the two strokes always add
                        // up to the full width.
                        float grooveHalf = width / 2;
                        // With rightAngle passed as fillCorners, each half gets mitred ends. Take
                        // start (0,0), end (100,0) and a width of 4. The first half is stroked
                        // from X 2 to 98 and gets triangles (0,0),(2,0),(2,2) and
                        // (98,0),(100,0),(98,2). The inner half is moved in to 2..98 below, then
                        // trimmed again by the helper to 4..96, and gets triangles
                        // (2,2),(4,2),(4,4) and the mirror at the other end. Together they form
                        // one 45° edge from (0,0) to (4,4).
                        DrawTopLine(pen, grooveHalf, start, end, canvas, rightAngle);
                        float grooveOffset = grooveHalf;
                        if (rightAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += grooveHalf;
                                end.X -= grooveHalf;
                            }
                            else
                            {
                                start.X -= grooveHalf;
                                end.X += grooveHalf;
                            }
                        }

                        pen.Color = color;
                        // The offset equals the first half, so the inner half starts exactly where
                        // the first one ends, with no gap or overlap.
                        start.Y += grooveOffset;
                        end.Y += grooveOffset;
                        DrawTopLine(pen, width - grooveHalf, start, end, canvas, rightAngle);
                        break;
                    case BorderStyle.Ridge:
                        // Ridge uses a shade 25% darker for the half at the given points and 50%
                        // darker for the inner half. It otherwise follows the groove steps.
                        pen.Color = DarkenColor(0.25, color);
                        if (width == 1)
                        {
                            DrawTopLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float ridgeHalf = width / 2;
                        DrawTopLine(pen, ridgeHalf, start, end, canvas, rightAngle);
                        float ridgeOffset = ridgeHalf;
                        if (rightAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += ridgeHalf;
                                end.X -= ridgeHalf;
                            }
                            else
                            {
                                start.X -= ridgeHalf;
                                end.X += ridgeHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.5, color);
                        start.Y += ridgeOffset;
                        end.Y += ridgeOffset;
                        DrawTopLine(pen, width - ridgeHalf, start, end, canvas, rightAngle);
                        break;
                    case BorderStyle.Inset:
                        // Inset uses a shade 75% darker at the given points and 50% darker for the
                        // inner half.
                        pen.Color = DarkenColor(0.75, color);
                        if (width == 1)
                        {
                            DrawTopLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float insetHalf = width / 2;
                        DrawTopLine(pen, insetHalf, start, end, canvas, rightAngle);
                        float insetOffset = insetHalf;
                        if (rightAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += insetHalf;
                                end.X -= insetHalf;
                            }
                            else
                            {
                                start.X -= insetHalf;
                                end.X += insetHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.5, color);
                        start.Y += insetOffset;
                        end.Y += insetOffset;
                        DrawTopLine(pen, width - insetHalf, start, end, canvas, rightAngle);
                        break;
                    case BorderStyle.Outset:
                        // Outset uses a shade 25% darker at the given points and the caller's
                        // color for the inner half.
                        pen.Color = DarkenColor(0.25, color);
                        if (width == 1)
                        {
                            DrawTopLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float outsetHalf = width / 2;
                        DrawTopLine(pen, outsetHalf, start, end, canvas, rightAngle);
                        float outsetOffset = outsetHalf;
                        if (rightAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += outsetHalf;
                                end.X -= outsetHalf;
                            }
                            else
                            {
                                start.X -= outsetHalf;
                                end.X += outsetHalf;
                            }
                        }

                        pen.Color = color;
                        start.Y += outsetOffset;
                        end.Y += outsetOffset;
                        DrawTopLine(pen, width - outsetHalf, start, end, canvas, rightAngle);
                        break;
                    case BorderStyle.Dashed:
                        // Dashed and dotted lines change only the pen's dash pattern. They are
                        // drawn once at full width, with no corner filling even when rightAngle is
                        // set.
                        pen.DashStyle = PenStyleEx.Dash;
                        DrawTopLine(pen, width, start, end, canvas);
                        break;
                    case BorderStyle.Dotted:
                        pen.DashStyle = PenStyleEx.Dot;
                        DrawTopLine(pen, width, start, end, canvas);
                        break;
                    default:
                        // Any style not matched above, including values not listed in this switch,
                        // is drawn as one solid line of the full width.
                        pen.DashStyle = PenStyleEx.Solid;
                        DrawTopLine(pen, width, start, end, canvas);
                        break;
                }
            }
        }

        /// <summary>
        /// Strokes one horizontal line that fills the band from start.Y to start.Y + width. It sets
        /// the width on the pen it is given, so the pen keeps that width after the call. The
        /// fillCorners trimming always moves start right and end left, so it pulls the line inward
        /// only when start.X is less than end.X.
        /// </summary>
        private static void DrawTopLine(PenEx pen, float width, PointF start, PointF end, IDrawingCanvas canvas, bool fillCorners = false)
        {
            if (fillCorners)
            {
                // Trimming by the full width leaves room at each end for a triangle of the same
                // size.
                start.X += width;
                end.X -= width;
            }

            pen.Width = width;
            // The pen is centred on the line, so moving down by half the width puts the stroke's
            // top edge on the original Y. With Y = 10 and a width of 4, the line runs at 12 and
            // covers 10..14.
            start.Y += width / 2;
            end.Y = start.Y;
            canvas.DrawLine(pen, start, end);
            if (fillCorners)
            {
                // Y goes back to the band's top edge so that the triangles line up with the
                // stroke's edge and not with its centre line.
                start.Y -= width / 2;
                end.Y = start.Y;
                // The brush takes the pen's current color so that the triangles match the two-tone
                // shade of this stroke, and it is disposed after both fills.
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    // The fourth point repeats the first to close the polygon. This triangle has a
                    // square corner at (start.X, Y), runs back along the top edge to the untrimmed
                    // start, and down to the bottom edge at the trimmed start. Its diagonal side
                    // is where the perpendicular border's triangle fits.
                    var corner = new PointF[4];
                    corner[0].X = start.X - width;
                    corner[0].Y = start.Y;
                    corner[1].X = start.X;
                    corner[1].Y = start.Y;
                    corner[2].X = start.X;
                    corner[2].Y = start.Y + width;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                    // The end triangle mirrors the start one: it runs from the trimmed end out to
                    // end.X + width along the top edge and down to end.X + width on Y.
                    corner[0].X = end.X;
                    corner[0].Y = end.Y;
                    corner[1].X = end.X + width;
                    corner[1].Y = end.Y;
                    corner[2].X = end.X;
                    corner[2].Y = end.Y + width;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                }
            }
        }

        /// <summary>
        /// Draws vertical line.
        /// </summary>
        /// <param name="start">Top point of the line.</param>
        /// <param name="end">Bottom point of the line.</param>
        /// <param name="width">The line thickness.</param>
        /// <param name="color">The line color.</param>
        /// <param name="borderStyle">The line border style.</param>
        /// <param name="canvas">The drawing canvas where to draw the line.</param>
        /// <param name="topAngle">Indicates whether the line is at the right angle to other lines and the corners at its ends should be filled with the line color.</param>
        internal static void DrawLeftBorder(PointF start, PointF end, float width, Color color, BorderStyle borderStyle, IDrawingCanvas canvas, bool topAngle)
        {
            // Strokes a vertical line that fills the band from start.X to start.X + width. Only
            // start.X positions it, because the helper sets end.X to start.X. The topAngle flag
            // shortens the ends along Y, the same way rightAngle shortens them along X in
            // DrawTopBorder.
            using (PenEx pen = canvas.CreatePen(color))
            {
                switch (borderStyle)
                {
                    case BorderStyle.Double:
                        {
                            pen.DashStyle = PenStyleEx.Solid;
                            // As with the horizontal version, a width below 3 gives one solid line
                            // of the full width.
                            if (width < 3)
                            {
                                DrawLeftLine(pen, width, start, end, canvas);
                                return;
                            }

                            // A width of 6 gives (int)(1.8 + 0.5) = 2 for the second line and the
                            // gap, which leaves 2 for the first line. The bands are then X..X+2
                            // and X+4..X+6.
                            float secondLineWidth = (int)(width * 0.3 + 0.5);
                            if (secondLineWidth < 1) secondLineWidth = 1;
                            float gapWidth = (int)(width * 0.3 + 0.5); // Round the number.
                            if (gapWidth < 1) gapWidth = 1;
                            float firstLineWidth = width - secondLineWidth - gapWidth;
                            DrawLeftLine(pen, firstLineWidth, start, end, canvas);
                            // The second line moves right past the first line and the gap. Setting
                            // end.X to the same value keeps it vertical.
                            start.X += firstLineWidth + gapWidth;
                            end.X = start.X;
                            // For start.Y 0, end.Y 50 and a width of 6, the inner line is
                            // shortened to run from 4 to 46. The comparison shrinks it toward the
                            // middle in either point order.
                            if (topAngle)
                            {
                                if (start.Y < end.Y)
                                {
                                    start.Y += firstLineWidth + gapWidth;
                                    end.Y -= firstLineWidth + gapWidth;
                                }
                                else
                                {
                                    start.Y -= firstLineWidth + gapWidth;
                                    end.Y += firstLineWidth + gapWidth;
                                }
                            }

                            DrawLeftLine(pen, secondLineWidth, start, end, canvas);
                        }

                        break;
                    case BorderStyle.Groove:
                        // Groove, ridge, inset and outset use the same shades in the same order as
                        // DrawTopBorder. The half at the given points is the left one, and the
                        // inner half is moved right.
                        var grooveColor = DarkenColor(0.75, color);
                        pen.Color = grooveColor;
                        if (width == 1)
                        {
                            DrawLeftLine(pen, 1, start, end, canvas);
                            return;
                        }

                        // A width of 5 splits into 2.5 and 2.5, and the second stroke is drawn
                        // with width - half.
                        float grooveHalf = width / 2;
                        // With topAngle as fillCorners, the two halves' triangles form one 45°
                        // corner edge, as in the horizontal case but along Y.
                        DrawLeftLine(pen, grooveHalf, start, end, canvas, topAngle);
                        float grooveOffset = grooveHalf;
                        if (topAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += grooveHalf;
                                end.Y -= grooveHalf;
                            }
                            else
                            {
                                start.Y -= grooveHalf;
                                end.Y += grooveHalf;
                            }
                        }

                        pen.Color = color;
                        // Moving right by the first half's width makes the inner half start
                        // exactly at the first half's right edge.
                        start.X += grooveOffset;
                        end.X += grooveOffset;
                        DrawLeftLine(pen, width - grooveHalf, start, end, canvas, topAngle);
                        break;
                    case BorderStyle.Ridge:
                        pen.Color = DarkenColor(0.25, color);
                        if (width == 1)
                        {
                            DrawLeftLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float ridgeHalf = width / 2;
                        DrawLeftLine(pen, ridgeHalf, start, end, canvas, topAngle);
                        float ridgeOffset = ridgeHalf;
                        if (topAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += ridgeHalf;
                                end.Y -= ridgeHalf;
                            }
                            else
                            {
                                start.Y -= ridgeHalf;
                                end.Y += ridgeHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.5, color);
                        start.X += ridgeOffset;
                        end.X += ridgeOffset;
                        DrawLeftLine(pen, width - ridgeHalf, start, end, canvas, topAngle);
                        break;
                    case BorderStyle.Inset:
                        pen.Color = DarkenColor(0.75, color);
                        if (width == 1)
                        {
                            DrawLeftLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float insetHalf = width / 2;
                        DrawLeftLine(pen, insetHalf, start, end, canvas, topAngle);
                        float insetOffset = insetHalf;
                        if (topAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += insetHalf;
                                end.Y -= insetHalf;
                            }
                            else
                            {
                                start.Y -= insetHalf;
                                end.Y += insetHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.5, color);
                        start.X += insetOffset;
                        end.X += insetOffset;
                        DrawLeftLine(pen, width - insetHalf, start, end, canvas, topAngle);
                        break;
                    case BorderStyle.Outset:
                        pen.Color = DarkenColor(0.25, color);
                        if (width == 1)
                        {
                            DrawLeftLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float outsetHalf = width / 2;
                        DrawLeftLine(pen, outsetHalf, start, end, canvas, topAngle);
                        float outsetOffset = outsetHalf;
                        if (topAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += outsetHalf;
                                end.Y -= outsetHalf;
                            }
                            else
                            {
                                start.Y -= outsetHalf;
                                end.Y += outsetHalf;
                            }
                        }

                        pen.Color = color;
                        start.X += outsetOffset;
                        end.X += outsetOffset;
                        DrawLeftLine(pen, width - outsetHalf, start, end, canvas, topAngle);
                        break;
                    case BorderStyle.Dashed:
                        // Dashed, dotted and solid lines are single full-width strokes with no
                        // corner filling.
                        pen.DashStyle = PenStyleEx.Dash;
                        DrawLeftLine(pen, width, start, end, canvas);
                        break;
                    case BorderStyle.Dotted:
                        pen.DashStyle = PenStyleEx.Dot;
                        DrawLeftLine(pen, width, start, end, canvas);
                        break;
                    default:
                        pen.DashStyle = PenStyleEx.Solid;
                        DrawLeftLine(pen, width, start, end, canvas);
                        break;
                }
            }
        }

        /// <summary>
        /// Strokes one vertical line that fills the band from start.X to start.X + width. When
        /// fillCorners is set, it first trims the length by the width at each end, moving start
        /// down and end up. That pulls the line inward only when start.Y is less than end.Y.
        /// </summary>
        private static void DrawLeftLine(PenEx pen, float width, PointF start, PointF end, IDrawingCanvas canvas, bool fillCorners = false)
        {
            if (fillCorners)
            {
                start.Y += width;
                end.Y -= width;
            }

            pen.Width = width;
            // Moving the centre line right by half the width puts the stroke's left edge on the
            // original X. With X = 20 and a width of 2, the line runs at 21 and covers 20..22.
            start.X += width / 2;
            end.X = start.X;
            canvas.DrawLine(pen, start, end);
            if (fillCorners)
            {
                // X goes back to the left edge of the band before the triangles are built.
                start.X -= width / 2;
                end.X = start.X;
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    // The start triangle is (X, Y−w), (X, Y), (X+w, Y). It fills the trimmed space
                    // above the line, with its diagonal running from the untrimmed top on the left
                    // edge to the right edge.
                    var corner = new PointF[4];
                    corner[0].X = start.X;
                    corner[0].Y = start.Y - width;
                    corner[1].X = start.X;
                    corner[1].Y = start.Y;
                    corner[2].X = start.X + width;
                    corner[2].Y = start.Y;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                    // The end triangle is (X, endY), (X, endY+w), (X+w, endY), the mirror of the
                    // start one below the line.
                    corner[0].X = end.X;
                    corner[0].Y = end.Y;
                    corner[1].X = end.X;
                    corner[1].Y = end.Y + width;
                    corner[2].X = end.X + width;
                    corner[2].Y = end.Y;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                }
            }
        }

        /// <summary>
        /// Draws a vertical border line that grows to the left of the given points.
        /// </summary>
        /// <param name="start">Top point of the line.</param>
        /// <param name="end">Bottom point of the line.</param>
        /// <param name="width">The line thickness.</param>
        /// <param name="color">The line color.</param>
        /// <param name="borderStyle">The line border style.</param>
        /// <param name="canvas">The drawing canvas where to draw the line.</param>
        /// <param name="leftAngle">Indicates whether the line is at the right angle to other lines and the corners at its ends should be filled with the line color.</param>
        internal static void DrawBottomBorder(PointF start, PointF end, float width, Color color, BorderStyle borderStyle, IDrawingCanvas canvas, bool leftAngle)
        {
            // Every stroke here lies in the band from start.X − width to start.X, so the line
            // builds leftward from the given X. Only start.X positions it. The leftAngle flag
            // shortens the ends along Y.
            using (PenEx pen = canvas.CreatePen(color))
            {
                switch (borderStyle)
                {
                    case BorderStyle.Double:
                        {
                            pen.DashStyle = PenStyleEx.Solid;
                            if (width < 3)
                            {
                                DrawBottomLine(pen, width, start, end, canvas);
                                return;
                            }

                            // The split is the same as in the other edges. For a width of 10 the
                            // parts are 4, 3 and 3: the first line fills X−4..X and the second
                            // fills X−10..X−7.
                            float secondLineWidth = (int)(width * 0.3 + 0.5);
                            if (secondLineWidth < 1) secondLineWidth = 1;
                            float gapWidth = (int)(width * 0.3 + 0.5); // Round the number.
                            if (gapWidth < 1) gapWidth = 1;
                            float firstLineWidth = width - secondLineWidth - gapWidth;
                            DrawBottomLine(pen, firstLineWidth, start, end, canvas);
                            // Moving left, not right, places the second line on the far side of
                            // the gap, away from the given points.
                            start.X -= firstLineWidth + gapWidth;
                            end.X = start.X;
                            // This is the same shortening as in DrawLeftBorder. For start.Y 0,
                            // end.Y 80 and a width of 10, the inner line runs from 7 to 73.
                            if (leftAngle)
                            {
                                if (start.Y < end.Y)
                                {
                                    start.Y += firstLineWidth + gapWidth;
                                    end.Y -= firstLineWidth + gapWidth;
                                }
                                else
                                {
                                    start.Y -= firstLineWidth + gapWidth;
                                    end.Y += firstLineWidth + gapWidth;
                                }
                            }

                            DrawBottomLine(pen, secondLineWidth, start, end, canvas);
                        }

                        break;
                    case BorderStyle.Groove:
                        // The shade order here differs from DrawTopBorder and DrawLeftBorder.
                        // Groove paints the half at the given points in the caller's color and the
                        // inner half 75% darker.
                        pen.Color = color;
                        if (width == 1)
                        {
                            DrawBottomLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float grooveHalf = width / 2;
                        DrawBottomLine(pen, grooveHalf, start, end, canvas, leftAngle);
                        float grooveOffset = grooveHalf;
                        if (leftAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += grooveHalf;
                                end.Y -= grooveHalf;
                            }
                            else
                            {
                                start.Y -= grooveHalf;
                                end.Y += grooveHalf;
                            }
                        }

                        var grooveColor = DarkenColor(0.75, color);
                        pen.Color = grooveColor;
                        // The inner half moves left by the first half's width, to the band from X
                        // − width to X − half.
                        start.X -= grooveOffset;
                        end.X -= grooveOffset;
                        DrawBottomLine(pen, width - grooveHalf, start, end, canvas, leftAngle);
                        break;
                    case BorderStyle.Ridge:
                        // Ridge uses a shade 50% darker at the given points and 25% darker inside.
                        pen.Color = DarkenColor(0.5, color);
                        if (width == 1)
                        {
                            DrawBottomLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float ridgeHalf = width / 2;
                        DrawBottomLine(pen, ridgeHalf, start, end, canvas, leftAngle);
                        float ridgeOffset = ridgeHalf;
                        if (leftAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += ridgeHalf;
                                end.Y -= ridgeHalf;
                            }
                            else
                            {
                                start.Y -= ridgeHalf;
                                end.Y += ridgeHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.25, color);
                        start.X -= ridgeOffset;
                        end.X -= ridgeOffset;
                        DrawBottomLine(pen, width - ridgeHalf, start, end, canvas, leftAngle);
                        break;
                    case BorderStyle.Inset:
                        // Inset uses the caller's color at the given points and a shade 25% darker
                        // inside.
                        pen.Color = color;
                        if (width == 1)
                        {
                            DrawBottomLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float insetHalf = width / 2;
                        DrawBottomLine(pen, insetHalf, start, end, canvas, leftAngle);
                        float insetOffset = insetHalf;
                        if (leftAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += insetHalf;
                                end.Y -= insetHalf;
                            }
                            else
                            {
                                start.Y -= insetHalf;
                                end.Y += insetHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.25, color);
                        start.X -= insetOffset;
                        end.X -= insetOffset;
                        DrawBottomLine(pen, width - insetHalf, start, end, canvas, leftAngle);
                        break;
                    case BorderStyle.Outset:
                        // Outset uses a shade 50% darker at the given points and 75% darker
                        // inside.
                        pen.Color = DarkenColor(0.5, color);
                        if (width == 1)
                        {
                            DrawBottomLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float outsetHalf = width / 2;
                        DrawBottomLine(pen, outsetHalf, start, end, canvas, leftAngle);
                        float outsetOffset = outsetHalf;
                        if (leftAngle)
                        {
                            if (start.Y < end.Y)
                            {
                                start.Y += outsetHalf;
                                end.Y -= outsetHalf;
                            }
                            else
                            {
                                start.Y -= outsetHalf;
                                end.Y += outsetHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.75, color);
                        start.X -= outsetOffset;
                        end.X -= outsetOffset;
                        DrawBottomLine(pen, width - outsetHalf, start, end, canvas, leftAngle);
                        break;
                    case BorderStyle.Dashed:
                        pen.DashStyle = PenStyleEx.Dash;
                        DrawBottomLine(pen, width, start, end, canvas);
                        break;
                    case BorderStyle.Dotted:
                        pen.DashStyle = PenStyleEx.Dot;
                        DrawBottomLine(pen, width, start, end, canvas);
                        break;
                    default:
                        pen.DashStyle = PenStyleEx.Solid;
                        DrawBottomLine(pen, width, start, end, canvas);
                        break;
                }
            }
        }

        /// <summary>
        /// Strokes one vertical line that fills the band from start.X − width to start.X. With
        /// fillCorners set, it trims the length by the width at each end and fills triangles that
        /// reach leftward.
        /// </summary>
        private static void DrawBottomLine(PenEx pen, float width, PointF start, PointF end, IDrawingCanvas canvas, bool fillCorners = false)
        {
            if (fillCorners)
            {
                start.Y += width;
                end.Y -= width;
            }

            pen.Width = width;
            // The centre line moves left by half the width, so the stroke's right edge sits on the
            // original X.
            start.X -= width / 2;
            end.X = start.X;
            canvas.DrawLine(pen, start, end);
            if (fillCorners)
            {
                // X goes back to the right edge of the band before the triangles are built.
                start.X += width / 2;
                end.X = start.X;
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    // The triangles are (X, Y−w), (X, Y), (X−w, Y) at the start and (X, endY), (X,
                    // endY+w), (X−w, endY) at the end. They mirror DrawLeftLine's triangles toward
                    // negative X.
                    var corner = new PointF[4];
                    corner[0].X = start.X;
                    corner[0].Y = start.Y - width;
                    corner[1].X = start.X;
                    corner[1].Y = start.Y;
                    corner[2].X = start.X - width;
                    corner[2].Y = start.Y;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                    corner[0].X = end.X;
                    corner[0].Y = end.Y;
                    corner[1].X = end.X;
                    corner[1].Y = end.Y + width;
                    corner[2].X = end.X - width;
                    corner[2].Y = end.Y;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                }
            }
        }

        /// <summary>
        /// Draws a horizontal border line that grows upwards from the given points.
        /// </summary>
        /// <param name="start">Left point of the line.</param>
        /// <param name="end">Right point of the line.</param>
        /// <param name="width">The line thickness.</param>
        /// <param name="color">The line color.</param>
        /// <param name="borderStyle">The line border style.</param>
        /// <param name="canvas">The drawing canvas where to draw the line.</param>
        /// <param name="bottomAngle">Indicates whether the line is at the right angle to other lines and the corners at its ends should be filled with the line color.</param>
        internal static void DrawRightBorder(PointF start, PointF end, float width, Color color, BorderStyle borderStyle, IDrawingCanvas canvas, bool bottomAngle)
        {
            // Every stroke here lies in the band from start.Y − width to start.Y, so the line
            // builds upward from the given Y. Only start.Y positions it. The bottomAngle flag
            // shortens the ends along X.
            using (PenEx pen = canvas.CreatePen(color))
            {
                switch (borderStyle)
                {
                    case BorderStyle.Double:
                        {
                            pen.DashStyle = PenStyleEx.Solid;
                            if (width < 3)
                            {
                                DrawRightLine(pen, width, start, end, canvas);
                                return;
                            }

                            // For a width of 4, the second line and the gap are 1 each and the
                            // first line is 2. The bands are Y−2..Y and Y−4..Y−3.
                            float secondLineWidth = (int)(width * 0.3 + 0.5);
                            if (secondLineWidth < 1) secondLineWidth = 1;
                            float gapWidth = (int)(width * 0.3 + 0.5); // Round the number.
                            if (gapWidth < 1) gapWidth = 1;
                            float firstLineWidth = width - secondLineWidth - gapWidth;
                            DrawRightLine(pen, firstLineWidth, start, end, canvas);
                            // Moving up, not down, places the second line above the gap, away from
                            // the given points.
                            start.Y -= firstLineWidth + gapWidth;
                            end.Y = start.Y;
                            if (bottomAngle)
                            {
                                // For start.X 0, end.X 100 and a width of 4, the inner line is
                                // shortened to run from 3 to 97.
                                if (start.X < end.X)
                                {
                                    start.X += firstLineWidth + gapWidth;
                                    end.X -= firstLineWidth + gapWidth;
                                }
                                else
                                {
                                    start.X -= firstLineWidth + gapWidth;
                                    end.X += firstLineWidth + gapWidth;
                                }
                            }

                            DrawRightLine(pen, secondLineWidth, start, end, canvas);
                        }

                        break;
                    case BorderStyle.Groove:
                        // Groove, ridge, inset and outset use the same shades in the same order as
                        // DrawBottomBorder. Groove gives the caller's color at the given points
                        // and a shade 75% darker inside.
                        pen.Color = color;
                        if (width == 1)
                        {
                            DrawRightLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float grooveHalf = width / 2;
                        DrawRightLine(pen, grooveHalf, start, end, canvas, bottomAngle);
                        float grooveOffset = grooveHalf;
                        if (bottomAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += grooveHalf;
                                end.X -= grooveHalf;
                            }
                            else
                            {
                                start.X -= grooveHalf;
                                end.X += grooveHalf;
                            }
                        }

                        var grooveColor = DarkenColor(0.75, color);
                        pen.Color = grooveColor;
                        // The inner half moves up by the first half's width, so it fills Y − width
                        // .. Y − half.
                        start.Y -= grooveOffset;
                        end.Y -= grooveOffset;
                        DrawRightLine(pen, width - grooveHalf, start, end, canvas, bottomAngle);
                        break;
                    case BorderStyle.Ridge:
                        pen.Color = DarkenColor(0.5, color);
                        if (width == 1)
                        {
                            DrawRightLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float ridgeHalf = width / 2;
                        DrawRightLine(pen, ridgeHalf, start, end, canvas, bottomAngle);
                        float ridgeOffset = ridgeHalf;
                        if (bottomAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += ridgeHalf;
                                end.X -= ridgeHalf;
                            }
                            else
                            {
                                start.X -= ridgeHalf;
                                end.X += ridgeHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.25, color);
                        start.Y -= ridgeOffset;
                        end.Y -= ridgeOffset;
                        DrawRightLine(pen, width - ridgeHalf, start, end, canvas, bottomAngle);
                        break;
                    case BorderStyle.Inset:
                        pen.Color = color;
                        if (width == 1)
                        {
                            DrawRightLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float insetHalf = width / 2;
                        DrawRightLine(pen, insetHalf, start, end, canvas, bottomAngle);
                        float insetOffset = insetHalf;
                        if (bottomAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += insetHalf;
                                end.X -= insetHalf;
                            }
                            else
                            {
                                start.X -= insetHalf;
                                end.X += insetHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.25, color);
                        start.Y -= insetOffset;
                        end.Y -= insetOffset;
                        DrawRightLine(pen, width - insetHalf, start, end, canvas, bottomAngle);
                        break;
                    case BorderStyle.Outset:
                        // Outset, for example, uses a shade 50% darker for the half at the given
                        // points and 75% darker for the inner one.
                        pen.Color = DarkenColor(0.5, color);
                        if (width == 1)
                        {
                            DrawRightLine(pen, 1, start, end, canvas);
                            return;
                        }

                        float outsetHalf = width / 2;
                        DrawRightLine(pen, outsetHalf, start, end, canvas, bottomAngle);
                        float outsetOffset = outsetHalf;
                        if (bottomAngle)
                        {
                            if (start.X < end.X)
                            {
                                start.X += outsetHalf;
                                end.X -= outsetHalf;
                            }
                            else
                            {
                                start.X -= outsetHalf;
                                end.X += outsetHalf;
                            }
                        }

                        pen.Color = DarkenColor(0.75, color);
                        start.Y -= outsetOffset;
                        end.Y -= outsetOffset;
                        DrawRightLine(pen, width - outsetHalf, start, end, canvas, bottomAngle);
                        break;
                    case BorderStyle.Dashed:
                        pen.DashStyle = PenStyleEx.Dash;
                        DrawRightLine(pen, width, start, end, canvas);
                        break;
                    case BorderStyle.Dotted:
                        pen.DashStyle = PenStyleEx.Dot;
                        DrawRightLine(pen, width, start, end, canvas);
                        break;
                    default:
                        pen.DashStyle = PenStyleEx.Solid;
                        DrawRightLine(pen, width, start, end, canvas);
                        break;
                }
            }
        }

        /// <summary>
        /// Strokes one horizontal line that fills the band from start.Y − width to start.Y. With
        /// fillCorners set, it trims the length by the width at each end, moving start right and
        /// end left, and fills upward-reaching triangles.
        /// </summary>
        private static void DrawRightLine(PenEx pen, float width, PointF start, PointF end, IDrawingCanvas canvas, bool fillCorners = false)
        {
            if (fillCorners)
            {
                start.X += width;
                end.X -= width;
            }

            pen.Width = width;
            // The centre line moves up by half the width, so the stroke's bottom edge sits on the
            // original Y.
            start.Y -= width / 2;
            end.Y = start.Y;
            canvas.DrawLine(pen, start, end);
            if (fillCorners)
            {
                // Y goes back to the bottom edge of the band before the triangles are built.
                start.Y += width / 2;
                end.Y = start.Y;
                using (var brush = canvas.CreateSolidBrush(pen.Color))
                {
                    // The triangles are (X−w, Y), (X, Y), (X, Y−w) at the start and (endX, Y),
                    // (endX+w, Y), (endX, Y−w) at the end. They mirror DrawTopLine's triangles
                    // toward negative Y.
                    var corner = new PointF[4];
                    corner[0].X = start.X - width;
                    corner[0].Y = start.Y;
                    corner[1].X = start.X;
                    corner[1].Y = start.Y;
                    corner[2].X = start.X;
                    corner[2].Y = start.Y - width;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                    corner[0].X = end.X;
                    corner[0].Y = end.Y;
                    corner[1].X = end.X + width;
                    corner[1].Y = end.Y;
                    corner[2].X = end.X;
                    corner[2].Y = end.Y - width;
                    corner[3] = corner[0];
                    canvas.FillPolygon(brush, corner);
                }
            }
        }

        /// <summary>
        /// Returns the color darkened by the given fraction of its RGB components.
        /// </summary>
        /// <param name="alpha">The fraction to subtract.</param>
        /// <param name="color">The source color.</param>
        /// <returns>The transformed color.</returns>
        internal static System.Drawing.Color DarkenColor(double alpha, Color color)
        {
            // Channels are read as ints so that the subtraction below can go negative before it is
            // clamped.
            int red = color.R;
            int green = color.G;
            int blue = color.B;

            // Each delta is the channel times alpha, truncated. With alpha 0.75, the color (200,
            // 100, 50) gives deltas 150, 75 and 37. The callers in this class pass only 0.25, 0.5
            // or 0.75.
            var redDelta = (int)(red * alpha);
            var greenDelta = (int)(green * alpha);
            var blueDelta = (int)(blue * alpha);
            if (red == 0)
            {
                if (redDelta > 0)
                {
                    greenDelta += redDelta;
                    blueDelta += redDelta;
                }
            }

            if (green == 0)
            {
                if (greenDelta > 0)
                {
                    redDelta += greenDelta;
                    blueDelta += greenDelta;
                }
            }

            if (blue == 0)
            {
                if (blueDelta > 0)
                {
                    redDelta += blueDelta;
                    greenDelta += blueDelta;
                }
            }

            // Each channel loses its delta and is clamped at 0. The example above becomes (50, 25,
            // 13), and with alpha 0.25 the same color becomes (150, 75, 38).
            red -= redDelta;
            if (red < 0) red = 0;

            green -= greenDelta;
            if (green < 0) green = 0;

            blue -= blueDelta;
            if (blue < 0) blue = 0;

            // The three-argument FromArgb builds a fully opaque color, so any transparency in the
            // input color is dropped.
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Computes if all items are active for rendering.
        /// </summary>
        /// <param name="layout">BoxLayoutInfo to check.</param>
        /// <returns>True if layout is active.</returns>
        internal static bool HasAllBoxesStatus(LayoutBox layout)
        {
            // Only the All status counts. Complete, None and every other status return false.
            return layout.Status == BoxLayoutStatus.All;
        }

        /// <summary>
        /// Computes if current item is active for rendering.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <param name="layout">BoxLayoutInfo of the item.</param>
        /// <returns>True if the item is active for rendering in the current layout.</returns>
        internal static bool IsLayoutExhausted(LayoutBox2 item, LayoutBox layout)
        {
            // A layout that is Complete or None gives false at once, before any child is examined.
            if (layout.Status == BoxLayoutStatus.Complete || layout.Status == BoxLayoutStatus.None)
            {
                return false;
            }

            // When a container item and its layout both have children, the answer depends entirely
            // on the first sorted child and the first layout child, paired by position. The
            // recursion goes down through first children until it reaches a level where the
            // pairing no longer applies.
            if (item is IPageBreakRules)
            {
                if ((item as IPageBreakRules).SortedChildren.Count > 0 && layout.HasChildren)
                {
                    return IsLayoutExhausted((item as IPageBreakRules).SortedChildren[0], layout.Children[0]);
                }
            }

            // At a level with no such pairing, the item counts as exhausted when its layout range
            // starts at child 0 or takes every remaining child.
            if (layout.StartIndex == 0 || layout.Status == BoxLayoutStatus.All)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first item for rendering.
        /// </summary>
        /// <param name="bag">Sorted children of a rectangular item.</param>
        /// <param name="layout">BoxLayoutInfo of the rectangular item.</param>
        /// <returns>The first item for rendering.</returns>
        internal static LayoutBox2 FindFirstUnlaidChild(IPageBreakRules bag, LayoutBox layout)
        {
            // The childLayoutIndex cursor walks layout.Children separately from index. It advances
            // only for children that are containers with their own sorted children, because only
            // they are matched to a child layout here. Leaf children and empty containers do not
            // use one up.
            var childLayoutIndex = 0;
            for (int index = 0; index < bag.SortedChildren.Count; index++)
            {
                if (bag.SortedChildren[index] is IPageBreakRules)
                {
                    // The length check stops the pairing once layout children run out. From there
                    // on, even containers are judged only by the index-range test below.
                    if ((bag.SortedChildren[index] as IPageBreakRules).SortedChildren.Count > 0 && layout.HasChildren && layout.Children.Count > childLayoutIndex)
                    {
                        // A container whose child layout is Complete or None is skipped, and
                        // continue bypasses the range test. For example, with children [A,
                        // B(container), C], layout.Children [L0] where L0 is Complete, and
                        // StartIndex 1 and EndIndex 2, A fails the range test, B is skipped and C
                        // is returned.
                        if (layout.Children[childLayoutIndex].Status == BoxLayoutStatus.Complete || layout.Children[childLayoutIndex].Status == BoxLayoutStatus.None)
                        {
                            childLayoutIndex++;
                            continue;
                        }
                        else
                            return FindFirstUnlaidChild(bag.SortedChildren[index] as IPageBreakRules, layout.Children[childLayoutIndex]);
                    }
                }

                // The range is StartIndex..EndIndex inclusive. A status of All drops the upper
                // bound, so any index at or after StartIndex matches.
                if (index >= layout.StartIndex)
                {
                    if (index <= layout.EndIndex || layout.Status == BoxLayoutStatus.All)
                    {
                        return bag.SortedChildren[index];
                    }
                }
            }

            // If nothing matches, the container itself is returned. The as-cast gives null when
            // bag is not a LayoutBox2.
            return bag as LayoutBox2;
        }

        /// <summary>
        /// Finds the last item for rendering.
        /// </summary>
        /// <param name="bag">Sorted children of a rectangular item.</param>
        /// <param name="layout">BoxLayoutInfo of the rectangular item.</param>
        /// <returns>The last item for rendering.</returns>
        internal static LayoutBox2 FindLastUnlaidChild(IPageBreakRules bag, LayoutBox layout)
        {
            // The search runs from the last child backward, pairing container children with layout
            // children from the last layout child down. It mirrors FindFirstUnlaidChild.
            var childLayoutIndex = layout.Children.Count - 1;
            for (int index = bag.SortedChildren.Count - 1; index >= 0; index--)
            {
                if (bag.SortedChildren[index] is IPageBreakRules)
                {
                    // The index is checked at both ends, as it can drop below zero after enough
                    // decrements.
                    if ((bag.SortedChildren[index] as IPageBreakRules).SortedChildren.Count > 0 && layout.HasChildren && childLayoutIndex >= 0 && layout.Children.Count > childLayoutIndex)
                    {
                        // A finished or empty child layout is skipped, and the cursor moves to the
                        // layout child before it.
                        if (layout.Children[childLayoutIndex].Status == BoxLayoutStatus.Complete || layout.Children[childLayoutIndex].Status == BoxLayoutStatus.None)
                        {
                            childLayoutIndex--;
                            continue;
                        }
                        else
                            return FindLastUnlaidChild(bag.SortedChildren[index] as IPageBreakRules, layout.Children[childLayoutIndex]);
                    }
                }

                // The same inclusive range test as the forward search applies, so scanning
                // backward returns the highest index inside the range. With StartIndex 1, EndIndex
                // 3 and five leaf children, index 4 fails and index 3 is returned.
                if (index >= layout.StartIndex)
                {
                    if (index <= layout.EndIndex || layout.Status == BoxLayoutStatus.All)
                    {
                        return bag.SortedChildren[index];
                    }
                }
            }

            // If nothing matches, the container itself is returned, or null when it is not a
            // LayoutBox2.
            return bag as LayoutBox2;
        }
        #endregion
        /// <summary>
        /// Gets the image info from the specified data.
        /// </summary>
        /// <param name="locatorService">The service that locates external and embedded images.</param>
        /// <param name="imageName">Name of the image or an inline data URI.</param>
        /// <returns>The image info, or null if the image is not found.</returns>
        public static ImageInfo GetImage(IImageLocatorService locatorService, string imageName)
        {
            // Every failure in either branch is caught and ends in the null return at the bottom.
            // An exception thrown by the locator service is never passed on to the caller.
            try
            {
                // A name is read as inline data only if it is non-null, longer than 13 characters
                // and starts with "data:" in any letter case. Every other name, null included,
                // goes to the locator service.
                if (imageName != null && imageName.Length > 13 && imageName.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                {
                    // URI scheme (https://tools.ietf.org/html/rfc2397 )
                    // Format:      data:[<mediatype>][;base64],<data>
                    var s = imageName.Substring(imageName.IndexOf(";base64,", StringComparison.OrdinalIgnoreCase) + 8);
                    while (s.Length % 4 > 0) s += '='; // Padding
                    // At this point the payload has been padded with '=' to a multiple of four
                    // characters, so a 10-character payload becomes 12. Characters outside the
                    // Base64 alphabet still make FromBase64String throw a FormatException, which
                    // the catch turns into null.
                    var data = Convert.FromBase64String(s);
                    // The MIME type is taken from the decoded bytes, not from the media type
                    // written in the URI. The new MemoryStream is handed to the returned ImageInfo
                    // and is not disposed here.
                    return new ImageInfo(new MemoryStream(data), GrapeCity.ActiveReports.Rendering.Image.ImageHelper.GetMimeType(data));
                }
                else
                {
                    // The locator service is needed only for names that are not inline data. A
                    // data URI decodes even when the service is null.
                    if (locatorService == null) return null;
                    // The first lookup uses the full name as an external image.
                    var imageInfo = locatorService.GetImageData(new MemoryImage { Value = imageName, Source = GrapeCity.ActiveReports.PageReportModel.ImageSource.External }, false);
                    if (imageInfo == null || imageInfo.Stream == null)
                    {
                        // The fallback lookup treats the name as an embedded image.
                        // Path.GetFileNameWithoutExtension drops both the folder and the
                        // extension, so "images/logo.png" is looked up as "logo".
                        imageInfo = locatorService.GetImageData(new MemoryImage { Value = Path.GetFileNameWithoutExtension(imageName), Source = GrapeCity.ActiveReports.PageReportModel.ImageSource.Embedded }, false);
                    }
                    // A result that has no stream counts as not found, as does a null result.
                    if (imageInfo != null && imageInfo.Stream != null)
                    {
                        return imageInfo;
                    }
                    return null;
                }
            }
            catch (Exception)
            {
            }
            // This is reached only after an exception has been caught, for example invalid Base64
            // data or a failing locator call.
            return null;
        }
    }
}

/*
 * Paints one side of a box border on an IDrawingCanvas, turning a BorderStyle into one or more
 * stroked bands, and also holds static helpers for layout-box state and image loading. Each
 * Draw*Border method creates a pen and splits the width into bands for Double and the four
 * two-tone styles. It moves the points between bands and hands each band to its side's Draw*Line
 * helper, which places the stroke so the band grows away from the p1 edge: down for bottom, right
 * for right, left for left, up for top. When isSecond reaches a helper, it trims the band's ends
 * and fills triangles so the ends are cut at 45 degrees, and Darken makes the shades for the
 * two-tone styles. IsExhausted and the Find*UnfinishedBox methods walk IPageBreakSettings children
 * in step with a LayoutBox tree, and GetImage turns a source string into image data, returning
 * null when nothing is found or anything throws.
 */
using GrapeCity.ActiveReports.Drawing;
using System;
using System.Drawing;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using System.IO;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BorderPainter
    {
        /// <summary>
        /// Private constructor; the class has only static members.
        /// </summary>
        private BorderPainter()
        {
        }

        /// <summary>
        /// Bottom side: p1–p2 marks the top edge of the band and every stroke lies at or below it,
        /// so the band covers p1.Y to p1.Y + width; the helpers replace p2.Y with p1.Y. PointF is a
        /// struct, so moving p1 and p2 between bands changes only these local copies, not the
        /// caller's points.
        /// </summary>
        internal static void DrawBottomBorder(PointF p1, PointF p2, float width, Color color, BorderStyle style, IDrawingCanvas canvas, bool isSecond)
        {
            using PenEx pen = canvas.CreatePen(color);
            switch (style)
            {
                case BorderStyle.Double:
                    {
                        pen.DashStyle = PenStyleEx.Solid;
                        // Widths under 3 fall back to one solid line of the full width; from 3 up
                        // the band becomes line, gap, line.
                        if (width < 3f)
                        {
                            DrawBottomLine(pen, width, p1, p2, canvas);
                            break;
                        }
                        // first (the line farther from p1) and third (the gap) are each 30% of the
                        // width rounded half up to a whole number, at least 1. Width 5 gives 2 and
                        // 2; width 10 gives 3 and 3.
                        float first = (int)(width * 0.3 + 0.5);
                        if (first < 1f)
                        {
                            first = 1f;
                        }
                        float third = (int)(width * 0.3 + 0.5);
                        if (third < 1f)
                        {
                            third = 1f;
                        }
                        // second, the line at the edge, takes the rest: width 5 gives a 1-unit
                        // line, a 2-unit gap and a 2-unit line; width 10 gives 4, 3 and 3.
                        float second = width - first - third;
                        DrawBottomLine(pen, second, p1, p2, canvas);
                        // Step down past the edge line and the gap to where the far line starts.
                        p1.Y += second + third;
                        p2.Y = p1.Y;
                        // For isSecond the far line is shortened at each end by its distance from
                        // the edge, in whichever direction p1–p2 runs; neither line here gets
                        // corner triangles.
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += second + third;
                                p2.X -= second + third;
                            }
                            else
                            {
                                p1.X -= second + third;
                                p2.X += second + third;
                            }
                        }
                        DrawBottomLine(pen, first, p1, p2, canvas);
                        break;
                    }
                case BorderStyle.Groove:
                    {
                        // Two-tone styles split the band into two halves: the half at the edge
                        // uses the first shade, the far half the second. Bottom Groove is
                        // Darken(0.75) at the edge and the original color beyond it.
                        Color secondColor = Darken(0.75, color);
                        pen.Color = secondColor;
                        // Only a width of exactly 1 takes this path: one line in the first shade,
                        // untrimmed even with isSecond; every other width, fractions included, is
                        // split.
                        if (width == 1f)
                        {
                            DrawBottomLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        // The far half is drawn with width - half, so the two strokes always add
                        // up to width; width 3 gives 1.5 and 1.5.
                        float half = width / 2f;
                        // When isSecond is set, the helper trims this near half and adds its
                        // corner triangles.
                        DrawBottomLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        // Inset the far half by another half at each end. With p1 left of p2 this
                        // puts its mitered ends on the same 45-degree diagonal as the near half's:
                        // for width 4 starting at X 0, the near stroke starts at 2 and the far one
                        // at 4.
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = color;
                        // Move down by half so the far stroke starts where the near one ends.
                        p1.Y += offset;
                        p2.Y += offset;
                        DrawBottomLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Ridge:
                    {
                        // Bottom Ridge: Darken(0.25) at the edge, Darken(0.5) beyond; the steps
                        // are the same as for Groove.
                        pen.Color = Darken(0.25, color);
                        if (width == 1f)
                        {
                            DrawBottomLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawBottomLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = Darken(0.5, color);
                        p1.Y += offset;
                        p2.Y += offset;
                        DrawBottomLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Inset:
                    {
                        // Bottom Inset: Darken(0.75) at the edge, Darken(0.5) beyond.
                        pen.Color = Darken(0.75, color);
                        if (width == 1f)
                        {
                            DrawBottomLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawBottomLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = Darken(0.5, color);
                        p1.Y += offset;
                        p2.Y += offset;
                        DrawBottomLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Outset:
                    {
                        // Bottom Outset: Darken(0.25) at the edge, the original color beyond.
                        pen.Color = Darken(0.25, color);
                        if (width == 1f)
                        {
                            DrawBottomLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawBottomLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = color;
                        p1.Y += offset;
                        p2.Y += offset;
                        DrawBottomLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Dashed:
                    // Dashed and Dotted draw one full-width stroke with that dash pattern and
                    // ignore isSecond.
                    pen.DashStyle = PenStyleEx.Dash;
                    DrawBottomLine(pen, width, p1, p2, canvas);
                    break;
                case BorderStyle.Dotted:
                    pen.DashStyle = PenStyleEx.Dot;
                    DrawBottomLine(pen, width, p1, p2, canvas);
                    break;
                default:
                    // Every other style draws one solid full-width stroke without trimming.
                    pen.DashStyle = PenStyleEx.Solid;
                    DrawBottomLine(pen, width, p1, p2, canvas);
                    break;
            }
        }

        /// <summary>
        /// Shortcut for a band with square ends.
        /// </summary>
        private static void DrawBottomLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas)
        {
            DrawBottomLine(pen, width, p1, p2, canvas, false);
        }

        /// <summary>
        /// Draws one horizontal band of the given width whose top edge is at p1.Y; the line runs
        /// width/2 lower so a stroke of that width centred on it spans p1.Y to p1.Y + width.
        /// </summary>
        private static void DrawBottomLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas, bool isSecond)
        {
            // isSecond shortens the stroke by width at each end, always moving p1 right and p2
            // left.
            if (isSecond)
            {
                p1.X += width;
                p2.X -= width;
            }
            pen.Width = width;
            p1.Y += width / 2f;
            p2.Y = p1.Y;
            canvas.DrawLine(pen, p1, p2);
            // Fill the trimmed ends with right triangles so the band is full length on the edge
            // and shortened by width on its far side. Width 2, X from 0 to 100: the stroke spans 2
            // to 98, the triangles are (0,Y)-(2,Y)-(2,Y+2) and (98,Y)-(100,Y)-(98,Y+2), giving 100
            // at p1.Y and 96 at p1.Y + 2.
            if (isSecond)
            {
                // Return to the edge line, because the triangles are built from it.
                p1.Y -= width / 2f;
                p2.Y = p1.Y;
                using BrushEx brush = canvas.CreateSolidBrush(pen.Color);
                // Four points with the last repeating the first make a closed triangle.
                PointF[] points = new PointF[4];
                points[0].X = p1.X - width;
                points[0].Y = p1.Y;
                points[1].X = p1.X;
                points[1].Y = p1.Y;
                points[2].X = p1.X;
                points[2].Y = p1.Y + width;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
                points[0].X = p2.X;
                points[0].Y = p2.Y;
                points[1].X = p2.X + width;
                points[1].Y = p2.Y;
                points[2].X = p2.X;
                points[2].Y = p2.Y + width;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Right side, the bottom side with axes swapped: p1–p2 marks the left edge of the band,
        /// strokes grow toward larger X, and the helpers replace p2.X with p1.X. Each style uses
        /// the same shades in the same order as on the bottom.
        /// </summary>
        internal static void DrawRightBorder(PointF p1, PointF p2, float width, Color color, BorderStyle style, IDrawingCanvas canvas, bool isSecond)
        {
            using PenEx pen = canvas.CreatePen(color);
            switch (style)
            {
                case BorderStyle.Double:
                    {
                        pen.DashStyle = PenStyleEx.Solid;
                        // Same split as the bottom side: under 3 a single line, otherwise rounded
                        // 30% each for the far line and the gap and the rest for the edge line.
                        if (width < 3f)
                        {
                            DrawRightLine(pen, width, p1, p2, canvas);
                            break;
                        }
                        float first = (int)(width * 0.3 + 0.5);
                        if (first < 1f)
                        {
                            first = 1f;
                        }
                        float third = (int)(width * 0.3 + 0.5);
                        if (third < 1f)
                        {
                            third = 1f;
                        }
                        float second = width - first - third;
                        DrawRightLine(pen, second, p1, p2, canvas);
                        // Step right past the edge line and the gap.
                        p1.X += second + third;
                        p2.X = p1.X;
                        // For isSecond the far line is shortened along Y at each end by its
                        // distance from the edge; no corner triangles are drawn here.
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += second + third;
                                p2.Y -= second + third;
                            }
                            else
                            {
                                p1.Y -= second + third;
                                p2.Y += second + third;
                            }
                        }
                        DrawRightLine(pen, first, p1, p2, canvas);
                        break;
                    }
                case BorderStyle.Groove:
                    {
                        // Right Groove: Darken(0.75) at the edge, the original color farther
                        // right.
                        Color secondColor = Darken(0.75, color);
                        pen.Color = secondColor;
                        if (width == 1f)
                        {
                            DrawRightLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawRightLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            // With p1 above p2 (smaller Y) this keeps the far half's mitered ends
                            // on the near half's diagonal.
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = color;
                        // Shift right by half to where the near stroke ends.
                        p1.X += offset;
                        p2.X += offset;
                        DrawRightLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Ridge:
                    {
                        // Right Ridge: Darken(0.25) at the edge, then Darken(0.5).
                        pen.Color = Darken(0.25, color);
                        if (width == 1f)
                        {
                            DrawRightLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawRightLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = Darken(0.5, color);
                        p1.X += offset;
                        p2.X += offset;
                        DrawRightLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Inset:
                    {
                        // Right Inset: Darken(0.75) at the edge, then Darken(0.5).
                        pen.Color = Darken(0.75, color);
                        if (width == 1f)
                        {
                            DrawRightLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawRightLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = Darken(0.5, color);
                        p1.X += offset;
                        p2.X += offset;
                        DrawRightLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Outset:
                    {
                        // Right Outset: Darken(0.25) at the edge, then the original color.
                        pen.Color = Darken(0.25, color);
                        if (width == 1f)
                        {
                            DrawRightLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawRightLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = color;
                        p1.X += offset;
                        p2.X += offset;
                        DrawRightLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Dashed:
                    // One full-width dashed or dotted stroke; isSecond is unused.
                    pen.DashStyle = PenStyleEx.Dash;
                    DrawRightLine(pen, width, p1, p2, canvas);
                    break;
                case BorderStyle.Dotted:
                    pen.DashStyle = PenStyleEx.Dot;
                    DrawRightLine(pen, width, p1, p2, canvas);
                    break;
                default:
                    pen.DashStyle = PenStyleEx.Solid;
                    DrawRightLine(pen, width, p1, p2, canvas);
                    break;
            }
        }

        private static void DrawRightLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas)
        {
            DrawRightLine(pen, width, p1, p2, canvas, false);
        }

        /// <summary>
        /// Vertical band whose left edge is p1.X, its line drawn width/2 to the right. With
        /// isSecond the Y ends are trimmed by width, p1 moved down and p2 up.
        /// </summary>
        private static void DrawRightLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas, bool isSecond)
        {
            if (isSecond)
            {
                p1.Y += width;
                p2.Y -= width;
            }
            pen.Width = width;
            p1.X += width / 2f;
            p2.X = p1.X;
            canvas.DrawLine(pen, p1, p2);
            // Triangles (p1.X, p1.Y - width)-(p1.X, p1.Y)-(p1.X + width, p1.Y) and the matching
            // one at p2 restore full length along the edge and leave the far side shortened by
            // width at each end.
            if (isSecond)
            {
                p1.X -= width / 2f;
                p2.X = p1.X;
                using BrushEx brush = canvas.CreateSolidBrush(pen.Color);
                PointF[] points = new PointF[4];
                points[0].X = p1.X;
                points[0].Y = p1.Y - width;
                points[1].X = p1.X;
                points[1].Y = p1.Y;
                points[2].X = p1.X + width;
                points[2].Y = p1.Y;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
                points[0].X = p2.X;
                points[0].Y = p2.Y;
                points[1].X = p2.X;
                points[1].Y = p2.Y + width;
                points[2].X = p2.X + width;
                points[2].Y = p2.Y;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Left side: p1–p2 marks the right edge of the band and strokes grow toward smaller X. Its
        /// shade order differs from the right side's, so each two-tone case below names its own
        /// pair.
        /// </summary>
        internal static void DrawLeftBorder(PointF p1, PointF p2, float width, Color color, BorderStyle style, IDrawingCanvas canvas, bool isSecond)
        {
            using PenEx pen = canvas.CreatePen(color);
            switch (style)
            {
                case BorderStyle.Double:
                    {
                        pen.DashStyle = PenStyleEx.Solid;
                        if (width < 3f)
                        {
                            DrawLeftLine(pen, width, p1, p2, canvas);
                            break;
                        }
                        float first = (int)(width * 0.3 + 0.5);
                        if (first < 1f)
                        {
                            first = 1f;
                        }
                        float third = (int)(width * 0.3 + 0.5);
                        if (third < 1f)
                        {
                            third = 1f;
                        }
                        float second = width - first - third;
                        DrawLeftLine(pen, second, p1, p2, canvas);
                        // Step left past the edge line and the gap.
                        p1.X -= second + third;
                        p2.X = p1.X;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += second + third;
                                p2.Y -= second + third;
                            }
                            else
                            {
                                p1.Y -= second + third;
                                p2.Y += second + third;
                            }
                        }
                        DrawLeftLine(pen, first, p1, p2, canvas);
                        break;
                    }
                case BorderStyle.Groove:
                    {
                        // Left Groove: the original color at the edge, Darken(0.75) farther left.
                        pen.Color = color;
                        if (width == 1f)
                        {
                            DrawLeftLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawLeftLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        Color secondColor = Darken(0.75, color);
                        pen.Color = secondColor;
                        // Shift left by half, to the far side of the near stroke.
                        p1.X -= offset;
                        p2.X -= offset;
                        DrawLeftLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Ridge:
                    {
                        // Left Ridge: Darken(0.5) at the edge, Darken(0.25) beyond.
                        pen.Color = Darken(0.5, color);
                        if (width == 1f)
                        {
                            DrawLeftLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawLeftLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = Darken(0.25, color);
                        p1.X -= offset;
                        p2.X -= offset;
                        DrawLeftLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Inset:
                    {
                        // Left Inset: the original color at the edge, Darken(0.25) beyond.
                        pen.Color = color;
                        if (width == 1f)
                        {
                            DrawLeftLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawLeftLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = Darken(0.25, color);
                        p1.X -= offset;
                        p2.X -= offset;
                        DrawLeftLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Outset:
                    {
                        // Left Outset: Darken(0.5) at the edge, Darken(0.75) beyond.
                        pen.Color = Darken(0.5, color);
                        if (width == 1f)
                        {
                            DrawLeftLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawLeftLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.Y < p2.Y)
                            {
                                p1.Y += half;
                                p2.Y -= half;
                            }
                            else
                            {
                                p1.Y -= half;
                                p2.Y += half;
                            }
                        }
                        pen.Color = Darken(0.75, color);
                        p1.X -= offset;
                        p2.X -= offset;
                        DrawLeftLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Dashed:
                    pen.DashStyle = PenStyleEx.Dash;
                    DrawLeftLine(pen, width, p1, p2, canvas);
                    break;
                case BorderStyle.Dotted:
                    pen.DashStyle = PenStyleEx.Dot;
                    DrawLeftLine(pen, width, p1, p2, canvas);
                    break;
                default:
                    pen.DashStyle = PenStyleEx.Solid;
                    DrawLeftLine(pen, width, p1, p2, canvas);
                    break;
            }
        }

        private static void DrawLeftLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas)
        {
            DrawLeftLine(pen, width, p1, p2, canvas, false);
        }

        /// <summary>
        /// Vertical band whose right edge is p1.X, its line drawn width/2 to the left; isSecond
        /// trims the Y ends by width as on the right side.
        /// </summary>
        private static void DrawLeftLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas, bool isSecond)
        {
            if (isSecond)
            {
                p1.Y += width;
                p2.Y -= width;
            }
            pen.Width = width;
            p1.X -= width / 2f;
            p2.X = p1.X;
            canvas.DrawLine(pen, p1, p2);
            // The corner triangles reach to p1.X - width, mirroring DrawRightLine, so the band is
            // full length on the edge and shortened on its left side.
            if (isSecond)
            {
                p1.X += width / 2f;
                p2.X = p1.X;
                using BrushEx brush = canvas.CreateSolidBrush(pen.Color);
                PointF[] points = new PointF[4];
                points[0].X = p1.X;
                points[0].Y = p1.Y - width;
                points[1].X = p1.X;
                points[1].Y = p1.Y;
                points[2].X = p1.X - width;
                points[2].Y = p1.Y;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
                points[0].X = p2.X;
                points[0].Y = p2.Y;
                points[1].X = p2.X;
                points[1].Y = p2.Y + width;
                points[2].X = p2.X - width;
                points[2].Y = p2.Y;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Top side: p1–p2 marks the bottom edge of the band and strokes grow toward smaller Y. Its
        /// two-tone shades match the left side's, edge first: Groove original then Darken(0.75),
        /// Ridge 0.5 then 0.25, Inset original then 0.25, Outset 0.5 then 0.75.
        /// </summary>
        internal static void DrawTopBorder(PointF p1, PointF p2, float width, Color color, BorderStyle style, IDrawingCanvas canvas, bool isSecond)
        {
            using PenEx pen = canvas.CreatePen(color);
            switch (style)
            {
                case BorderStyle.Double:
                    {
                        pen.DashStyle = PenStyleEx.Solid;
                        if (width < 3f)
                        {
                            DrawTopLine(pen, width, p1, p2, canvas);
                            break;
                        }
                        float first = (int)(width * 0.3 + 0.5);
                        if (first < 1f)
                        {
                            first = 1f;
                        }
                        float third = (int)(width * 0.3 + 0.5);
                        if (third < 1f)
                        {
                            third = 1f;
                        }
                        float second = width - first - third;
                        DrawTopLine(pen, second, p1, p2, canvas);
                        // Step up past the edge line and the gap.
                        p1.Y -= second + third;
                        p2.Y = p1.Y;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += second + third;
                                p2.X -= second + third;
                            }
                            else
                            {
                                p1.X -= second + third;
                                p2.X += second + third;
                            }
                        }
                        DrawTopLine(pen, first, p1, p2, canvas);
                        break;
                    }
                case BorderStyle.Groove:
                    {
                        pen.Color = color;
                        if (width == 1f)
                        {
                            DrawTopLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawTopLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        Color secondColor = Darken(0.75, color);
                        pen.Color = secondColor;
                        // Shift up by half to the far side of the near stroke.
                        p1.Y -= offset;
                        p2.Y -= offset;
                        DrawTopLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Ridge:
                    {
                        pen.Color = Darken(0.5, color);
                        if (width == 1f)
                        {
                            DrawTopLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawTopLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = Darken(0.25, color);
                        p1.Y -= offset;
                        p2.Y -= offset;
                        DrawTopLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Inset:
                    {
                        pen.Color = color;
                        if (width == 1f)
                        {
                            DrawTopLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawTopLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = Darken(0.25, color);
                        p1.Y -= offset;
                        p2.Y -= offset;
                        DrawTopLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Outset:
                    {
                        pen.Color = Darken(0.5, color);
                        if (width == 1f)
                        {
                            DrawTopLine(pen, 1f, p1, p2, canvas);
                            break;
                        }
                        float half = width / 2f;
                        DrawTopLine(pen, half, p1, p2, canvas, isSecond);
                        float offset = half;
                        if (isSecond)
                        {
                            if (p1.X < p2.X)
                            {
                                p1.X += half;
                                p2.X -= half;
                            }
                            else
                            {
                                p1.X -= half;
                                p2.X += half;
                            }
                        }
                        pen.Color = Darken(0.75, color);
                        p1.Y -= offset;
                        p2.Y -= offset;
                        DrawTopLine(pen, width - half, p1, p2, canvas, isSecond);
                        break;
                    }
                case BorderStyle.Dashed:
                    pen.DashStyle = PenStyleEx.Dash;
                    DrawTopLine(pen, width, p1, p2, canvas);
                    break;
                case BorderStyle.Dotted:
                    pen.DashStyle = PenStyleEx.Dot;
                    DrawTopLine(pen, width, p1, p2, canvas);
                    break;
                default:
                    pen.DashStyle = PenStyleEx.Solid;
                    DrawTopLine(pen, width, p1, p2, canvas);
                    break;
            }
        }

        private static void DrawTopLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas)
        {
            DrawTopLine(pen, width, p1, p2, canvas, false);
        }

        /// <summary>
        /// Horizontal band whose bottom edge is p1.Y, its line drawn width/2 above; with isSecond
        /// the X ends are trimmed by width, and triangles reaching p1.Y - width rebuild full length
        /// along the edge.
        /// </summary>
        private static void DrawTopLine(PenEx pen, float width, PointF p1, PointF p2, IDrawingCanvas canvas, bool isSecond)
        {
            if (isSecond)
            {
                p1.X += width;
                p2.X -= width;
            }
            pen.Width = width;
            p1.Y -= width / 2f;
            p2.Y = p1.Y;
            canvas.DrawLine(pen, p1, p2);
            if (isSecond)
            {
                p1.Y += width / 2f;
                p2.Y = p1.Y;
                using BrushEx brush = canvas.CreateSolidBrush(pen.Color);
                PointF[] points = new PointF[4];
                points[0].X = p1.X - width;
                points[0].Y = p1.Y;
                points[1].X = p1.X;
                points[1].Y = p1.Y;
                points[2].X = p1.X;
                points[2].Y = p1.Y - width;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
                points[0].X = p2.X;
                points[0].Y = p2.Y;
                points[1].X = p2.X + width;
                points[1].Y = p2.Y;
                points[2].X = p2.X;
                points[2].Y = p2.Y - width;
                points[3] = points[0];
                canvas.FillPolygon(brush, points);
            }
        }

        /// <summary>
        /// Lowers each RGB channel by its value times correctionFactor, truncated to an int, and
        /// clamps at 0, so the factor is the fraction removed: 0.75 turns (200, 100, 40) into (50,
        /// 25, 10) and 0.25 turns it into (150, 75, 30). The result is built from RGB only, so it
        /// is fully opaque whatever the input alpha.
        /// </summary>
        internal static Color Darken(double correctionFactor, Color color)
        {
            int red = color.R;
            int green = color.G;
            int blue = color.B;
            int redDiff = (int)(red * correctionFactor);
            int greenDiff = (int)(green * correctionFactor);
            int blueDiff = (int)(blue * correctionFactor);
            if (red == 0 && redDiff > 0)
            {
                greenDiff += redDiff;
                blueDiff += redDiff;
            }
            if (green == 0 && greenDiff > 0)
            {
                redDiff += greenDiff;
                blueDiff += greenDiff;
            }
            if (blue == 0 && blueDiff > 0)
            {
                redDiff += blueDiff;
                greenDiff += blueDiff;
            }
            // Clamping keeps channels non-negative for factors above 1.
            red -= redDiff;
            if (red < 0)
            {
                red = 0;
            }
            green -= greenDiff;
            if (green < 0)
            {
                green = 0;
            }
            blue -= blueDiff;
            if (blue < 0)
            {
                blue = 0;
            }
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// True only for status All; Complete does not count.
        /// </summary>
        internal static bool IsAllLaidOut(LayoutBox layout)
        {
            return layout.Status == BoxLayoutStatus.All;
        }

        /// <summary>
        /// Walks a container and its layout down their first children together and decides at the
        /// deepest level where either has none: true when that layout's StartIndex is 0 or its
        /// status is All. A Complete or None status at any level on the way yields false.
        /// </summary>
        internal static bool IsExhausted(LayoutBox2 box, LayoutBox layout)
        {
            if (layout.Status == BoxLayoutStatus.Complete || layout.Status == BoxLayoutStatus.None)
            {
                return false;
            }
            // The pairing of SortedChildren[0] with Children[0] is guarded by Count > 0 on the box
            // side and HasChildren on the layout side.
            if (box is IPageBreakSettings container && container.SortedChildren.Count > 0 && layout.HasChildren)
            {
                return IsExhausted(container.SortedChildren[0], layout.Children[0]);
            }
            if (layout.StartIndex == 0 || layout.Status == BoxLayoutStatus.All)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the earliest child still being laid out. A container child recurses into its
        /// layout when that layout is neither Complete nor None. Other children are returned when
        /// their index lies from StartIndex through EndIndex, or anywhere from StartIndex on when
        /// the status is All. If none qualifies, the result is parent as LayoutBox2, which is null
        /// when parent is not one.
        /// </summary>
        internal static LayoutBox2 FindFirstUnfinishedBox(IPageBreakSettings parent, LayoutBox layout)
        {
            IPageBreakSettings child;
            // childIndex walks layout.Children apart from i and moves only past skipped container
            // children, so layout children are matched to container children in order.
            int childIndex = 0;
            for (int i = 0; i < parent.SortedChildren.Count; i++)
            {
                child = parent.SortedChildren[i] as IPageBreakSettings;
                // A container child left without a layout, once Children runs out, falls through
                // to the index range test like a plain child.
                if (child != null && child.SortedChildren.Count > 0 && layout.HasChildren && layout.Children.Count > childIndex)
                {
                    LayoutBox childLayout = layout.Children[childIndex];
                    if (childLayout.Status == BoxLayoutStatus.Complete || childLayout.Status == BoxLayoutStatus.None)
                    {
                        childIndex++;
                        continue;
                    }
                    // The first container still in progress decides the result; later children are
                    // not looked at.
                    return FindFirstUnfinishedBox(child, childLayout);
                }
                if (i >= layout.StartIndex && (i <= layout.EndIndex || layout.Status == BoxLayoutStatus.All))
                {
                    return parent.SortedChildren[i];
                }
            }
            return parent as LayoutBox2;
        }

        /// <summary>
        /// Mirror of FindFirstUnfinishedBox that scans from the last child backward, pairing
        /// container children with layout children from the end; childIndex &gt;= 0 stops the
        /// pairing once the layouts run out.
        /// </summary>
        internal static LayoutBox2 FindLastUnfinishedBox(IPageBreakSettings parent, LayoutBox layout)
        {
            IPageBreakSettings child;
            int childIndex = layout.Children.Count - 1;
            for (int i = parent.SortedChildren.Count - 1; i >= 0; i--)
            {
                child = parent.SortedChildren[i] as IPageBreakSettings;
                if (child != null && child.SortedChildren.Count > 0 && layout.HasChildren && childIndex >= 0 && layout.Children.Count > childIndex)
                {
                    LayoutBox childLayout = layout.Children[childIndex];
                    if (childLayout.Status == BoxLayoutStatus.Complete || childLayout.Status == BoxLayoutStatus.None)
                    {
                        childIndex--;
                        continue;
                    }
                    return FindLastUnfinishedBox(child, childLayout);
                }
                if (i >= layout.StartIndex && (i <= layout.EndIndex || layout.Status == BoxLayoutStatus.All))
                {
                    return parent.SortedChildren[i];
                }
            }
            return parent as LayoutBox2;
        }

        /// <summary>
        /// Resolves src to image data. A base64 data URI is decoded in place. Anything else is
        /// looked up through imageService, first as an external image named src and then as an
        /// embedded image named by src's file name without extension. Returns null when no attempt
        /// yields a stream or any step throws.
        /// </summary>
        public static ImageInfo GetImage(IImageLocatorService imageService, string src)
        {
            ImageInfo imageData = null;
            try
            {
                if (src != null && src.Length > 13 && src.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                {
                    // The payload is everything after ";base64,".
                    string text = src.Substring(src.IndexOf(";base64,", StringComparison.OrdinalIgnoreCase) + 8);
                    // Base64 decoding needs a length that is a multiple of 4, so missing '='
                    // padding is restored: 10 characters become 12.
                    while (text.Length % 4 > 0)
                    {
                        text += "=";
                    }
                    byte[] array = Convert.FromBase64String(text);
                    // The ImageInfo takes a MemoryStream over the decoded bytes, with the MIME
                    // type worked out from those bytes.
                    return new ImageInfo(new MemoryStream(array), ImageHelper.GetMimeType(array));
                }
                if (imageService != null)
                {
                    imageData = imageService.GetImageData(new MemoryImage
                    {
                        Value = src,
                        Source = ImageSource.External
                    }, false);
                    // A result without a stream counts as a miss and moves on to the next attempt.
                    if (imageData != null && imageData.Stream != null)
                    {
                        return imageData;
                    }
                    // Second try: the file name without its extension, as an embedded image.
                    imageData = imageService.GetImageData(new MemoryImage
                    {
                        Value = Path.GetFileNameWithoutExtension(src),
                        Source = ImageSource.Embedded
                    }, false);
                    if (imageData != null && imageData.Stream != null)
                    {
                        return imageData;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when imageService is null, both lookups miss, or an exception was swallowed;
            // a data URI that fails to decode is not retried through the service.
            return null;
        }
    }
}

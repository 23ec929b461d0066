/*
 * Draws the shared frame of a laid-out report area (background fill, background images, borders)
 * and the text of text-like report items. RenderFrame builds the client rectangle from the area's
 * position and size. It then calls RenderBackground, which clips, fills with a brush from
 * CreateBrush and tiles any image, and RenderBorders. The border helpers turn a BorderSpec into a
 * styled pen, per-side endpoints, corner arcs and optional clip polygons. HlsRgb darkens colours
 * for the 3D styles. RenderTextItem derives content bounds from padding, borders and checkbox
 * extras, then sets clipping, action hotspots and horizontal scrolling. GetDrawStringSettings then
 * yields the final text, string format, transform and measure rectangle, which are drawn at once
 * or replayed later through a string patch. Clip changes in RenderBackground, FillBackground and
 * RenderTextItem are bracketed by PushState/PopState.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using Numerics = System.Numerics;
using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Utils for drawing page item.
    /// </summary>
    public static partial class GraphicalUtils
    {
        #region GradientType Enum + Delegates

        /// <summary>
        /// Values are matched case-insensitively against the style's BackgroundGradientType string
        /// by ParseGradientType. None is also the result when parsing fails, and it yields a solid
        /// brush.
        /// </summary>
        private enum GradientType
        {
            None,
            LeftRight,
            TopBottom,
            Center,
            DiagonalLeft,
            DiagonalRight,
            HorizontalCenter,
            VerticalCenter
        }

        #endregion

        #region BorderWidth Miscellaneous

        /// <summary>
        /// Border widths strictly above this value (twips, as returned by GetBorderWidthTwips) take
        /// the wide path: endpoints come from the client rectangle, Double splits into two strokes,
        /// secondary colour strips are drawn, and intersection clipping may apply.
        /// </summary>
        private const int SmallestPenWidth = 5;

        /// <summary>
        /// GetDrawStringSettings replaces this trailing placeholder in TOC text with the resolved
        /// page number. It strips exactly three characters, which matches this length, so
        /// "Intro???" with page 12 becomes "Intro12".
        /// </summary>
        public const string TocPageNumberHolder = "???";

        #endregion

        #region BorderColor
        #region Helper methods and classes

        /// <summary>
        /// Converts an RGB colour to hue, luminance and saturation, scales the luminance, and
        /// converts back. Alpha is not kept: DarkenColor returns Color.FromArgb(r, g, b), so the
        /// result is always opaque.
        /// </summary>
        private sealed class HlsRgb
        {
            private byte red;
            private byte green;
            private byte blue;
            private float hue;
            private float luminance;
            private float saturation;

            // colors are stored as byte (255) values
            public HlsRgb(Color c)
            {
                red = c.R;
                green = c.G;
                blue = c.B;
                // The HLS values are computed at construction so DarkenColor only has to scale
                // luminance and convert back.
                ToHLS();
            }

            // takes the luminance of the given color and changes it by the given percent
            public Color DarkenColor(float darkenBy)
            {
                // Factors below 1 darken. Dark passes (1 - p) * 0.667, so p = 0.2 gives 0.5336 and
                // p = -0.1 gives 0.7337. Every value Dark can receive from this file's callers
                // therefore still darkens.
                luminance *= darkenBy;
                ToRGB();
                return Color.FromArgb(red, green, blue);
            }

            private void ToHLS()
            {
                // Luminance is the mean of the largest and smallest channel scaled to 0..1. For
                // (200, 100, 50), max 200 and min 50 give sum 250, diff 150 and luminance 250 /
                // 510 ≈ 0.49.
                byte minval = Math.Min(red, Math.Min(green, blue));
                byte maxval = Math.Max(red, Math.Max(green, blue));
                float mdiff = Convert.ToSingle(maxval - minval);
                float msum = Convert.ToSingle(maxval + minval);
                luminance = msum / 510.0f;

                // Equal channels mean grey, black or white. Hue and saturation are forced to zero,
                // and ToRGB later rebuilds all three channels from luminance alone.
                if (maxval == minval)
                {
                    // unfortunately if you pass in 0,0,0 or 255,255,255 you have to live
                    // with the fact that means your hue will be 0
                    saturation = 0.0f;
                    hue = 0.0f;
                    return;
                }

                // Each channel's distance from the maximum is scaled by the channel range. The
                // maximum channel gets 0 and the minimum gets 1; these feed the hue sector
                // formulas below.
                float rnorm = (maxval - red)/mdiff;
                float gnorm = (maxval - green)/mdiff;
                float bnorm = (maxval - blue)/mdiff;

                // Saturation uses diff/sum for dark colours and diff/(510 - sum) for light ones.
                // For (200, 100, 50) that is 150 / 250 = 0.6.
                saturation = (luminance <= .5f) ? (mdiff/msum) : (mdiff/(float) (510.0 - msum));

                // device hue in degrees calculated based upon the maximum rgb value
                if (red == maxval)
                {
                    // Red-maximum sector gives 300..420 degrees. For (200, 100, 50), gnorm = 0.667
                    // and bnorm = 1, so hue = 60 * (6 + 1 - 0.667) = 380, which is wrapped to 20
                    // below. The checks are not else-if: when channels tie for the maximum, the
                    // later match (green, then blue) wins.
                    hue = 60.0f*(6.0f + bnorm - gnorm);
                }
                if (green == maxval)
                {
                    hue = 60.0f*(2.0f + rnorm - bnorm);
                }
                if (blue == maxval)
                {
                    hue = 60.0f*(4.0f + gnorm - rnorm);
                }
                // Only the red branch can exceed 360. Green yields 60..180 and blue 180..300, so
                // after this single subtraction hue always lies in 0..360.
                if (hue > 360.0f)
                {
                    hue -= 360.0f;
                }
            }

            private void ToRGB()
            {
                // Grey case: every channel equals 255 * luminance, truncated by the byte cast.
                // Luminance 0.5 gives 127.
                if (saturation == 0)
                {
                    red = (byte) (255*luminance);
                    green = red;
                    blue = red;
                    return;
                }
                float rm2;
                // rm2 is the upper channel level and rm1 = 2L - rm2 the lower. Each channel is
                // then interpolated between the two according to its hue position.
                if (luminance <= .5f)
                {
                    rm2 = luminance + luminance*saturation;
                }
                else
                {
                    rm2 = luminance + saturation - luminance*saturation;
                }
                float rm1 = (2.0f*luminance - rm2);

                // Red is sampled 120 degrees ahead of the hue and blue 120 behind, so each channel
                // reads a different point on the same piecewise curve.
                red = ToRGB1(rm1, rm2, hue + 120.0f);
                green = ToRGB1(rm1, rm2, hue);
                blue = ToRGB1(rm1, rm2, hue - 120.0f);
            }

            /// <summary>
            /// Wraps the hue once into 0..360, then maps it to a level: a ramp from rm1 up to rm2
            /// over 0..60, a plateau at rm2 for 60..180, a ramp down over 180..240, and rm1 for the
            /// rest. The byte cast truncates rather than rounds.
            /// </summary>
            private static byte ToRGB1(float rm1, float rm2, float rh)
            {
                if (rh > 360.0f)
                {
                    rh -= 360.0f;
                }
                else if (rh < 0.0f)
                {
                    rh += 360.0f;
                }
                if (rh < 60.0f)
                {
                    rm1 = rm1 + (rm2 - rm1)*rh/60.0f;
                }
                else if (rh < 180.0f)
                {
                    rm1 = rm2;
                }
                else if (rh < 240.0f)
                {
                    rm1 = rm1 + (rm2 - rm1)*(240.0f - rh)/60.0f;
                }
                return (byte) (255*rm1);
            }
        }

        #endregion

        public static readonly Color DefaultBackgroundColor = Color.Transparent;

        #region Borders

        /// <summary>
        /// Builds the spec for one side. A width is assigned only when this area fragment touches
        /// that side: first vertically for Top, last horizontally for Right, and so on. Inner edges
        /// of a split area therefore keep the spec's default width. Colour and corner radius are
        /// looked up only for styles other than None, falling back to the area's default colour and
        /// rounding.
        /// </summary>
        private static Core.Rendering.Internal.BorderSpec GetBorder(BorderType position, BorderDrawingStyle borderStyle,
            IStyle style, ILayoutArea area)
        {
            var border = new Core.Rendering.Internal.BorderSpec
            {
                Position = position,
                Style = borderStyle
            };
            if (borderStyle != BorderDrawingStyle.None)
            {
                switch (position)
                {
                    case BorderType.Top:
                        if (area.IsFirstVertically)
                            border.Width = Core.Rendering.Internal.StyleExtensions.GetBorderWidthTwips(style, position);
                        break;
                    case BorderType.Left:
                        if (area.IsFirstHorizontally)
                            border.Width = (Core.Rendering.Internal.StyleExtensions.GetBorderWidthTwips(style, position));
                        break;
                    case BorderType.Right:
                        if (area.IsLastHorizontally)
                            border.Width = (Core.Rendering.Internal.StyleExtensions.GetBorderWidthTwips(style, position));
                        break;
                    case BorderType.Bottom:
                        if (area.IsLastVertically)
                            border.Width = Core.Rendering.Internal.StyleExtensions.GetBorderWidthTwips(style, position);
                        break;
                    default:
                        break;
                }
                border.Color = Core.Rendering.Internal.StyleExtensions.GetBorderColor(style, position,
                    Core.Rendering.Internal.LayoutAreaExtensions.GetDefaultBorderColorForArea(area));
                border.Radius = Core.Rendering.Internal.LayoutAreaExtensions.GetCornerRoundingsForArea(area, position,
                    Core.Rendering.Internal.LayoutAreaExtensions.GetDefaultRoundingForArea(area));
            }
            return border;
        }

        /// <summary>
        /// Draws one side. It picks endpoints by side and style, sets the outward offset signs, the
        /// arc start angle and two point-derivation delegates, then draws up to three passes: the
        /// main stroke (single or doubled), a secondary-colour strip for wide 3D styles, and the
        /// Groove overlay. Default style draws nothing.
        /// </summary>
        private static void RenderBorder(IDrawingCanvas canvas, BorderType border, float borderWidth,
            BorderDrawingStyle borderStyle, Color borderColor, RectangleF controlBounds, RectangleF clientRect,
            RectangleF displayRect, SizeF roundings)
        {
            PointF from = new PointF();
            PointF to = new PointF();

            // fstOff and sndOff give the outward direction on Y and X. Top has fstOff 1, so
            // subtracting the offset moves up. Bottom has fstOff -1, Left sndOff 1 and Right
            // sndOff -1. angOff is the start angle of the first 45-degree corner arc.
            int sndOff = 0, fstOff = 0, angOff = 0;
            PointsDerive rtDerv = null, balDerv = null;

            if (borderStyle == BorderDrawingStyle.Default)
            {
                return;
            }

            // The rounding size carries two radii: Width for the arc at the "from" end and Height
            // for the arc at the "to" end of the side.
            var fromRadius = roundings.Width;
            var toRadius = roundings.Height;

            switch (border)
            {
                case BorderType.Top:
                    fstOff = 1;
                    // Dashed and dotted sides are stretched past the control bounds on both ends
                    // by LineCapOffset. Solid sides wider than SmallestPenWidth span the client
                    // rectangle, and thin ones span the control bounds.
                    if (IsDottedLine(borderStyle))
                    {
                        from = new PointF(
                            controlBounds.Left - LineCapOffset(borderWidth, clientRect.Left, controlBounds.Left),
                            controlBounds.Top);
                        to = new PointF(
                            controlBounds.Right + LineCapOffset(borderWidth, clientRect.Right, controlBounds.Right),
                            controlBounds.Top);
                    }
                    else if (borderWidth > SmallestPenWidth)
                    {
                        from = new PointF(clientRect.Left, controlBounds.Top);
                        to = new PointF(clientRect.Right, controlBounds.Top);
                    }
                    else
                    {
                        from = new PointF(controlBounds.Left, controlBounds.Top);
                        to = new PointF(controlBounds.Right, controlBounds.Top);
                    }
                    // Top arcs cover 225..270 and 270..315 degrees. Left uses 135 (135..225),
                    // Bottom 45 (45..135) and Right 315 (315..405).
                    angOff = 225;
                    // For Top, the arc boxes sit at "from" and at "to" moved left by toRadius. The
                    // straight segment is shortened by half a radius at each end. For
                    // (0,0)-(1000,0) with radii 100, the line runs from 50 to 950 and the arc
                    // boxes start at x = 0 and x = 900.
                    rtDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(fa.X, fa.Y); td = new PointF(ta.X - toRadius, ta.Y); };
                    balDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(fa.X + fromRadius/2, fa.Y); td = new PointF(ta.X - toRadius/2, ta.Y); };
                    break;
                case BorderType.Left:
                    sndOff = 1;
                    if (IsDottedLine(borderStyle))
                    {
                        from = new PointF(controlBounds.Left,
                            controlBounds.Top - LineCapOffset(borderWidth, clientRect.Top, controlBounds.Top));
                        to = new PointF(controlBounds.Left,
                            controlBounds.Bottom + LineCapOffset(borderWidth, clientRect.Bottom, controlBounds.Bottom));
                    }
                    else if (borderWidth > SmallestPenWidth)
                    {
                        from = new PointF(controlBounds.Left, clientRect.Top);
                        to = new PointF(controlBounds.Left, clientRect.Bottom);
                    }
                    else
                    {
                        from = new PointF(controlBounds.Left, controlBounds.Top);
                        to = new PointF(controlBounds.Left, controlBounds.Bottom);
                    }
                    angOff = 135;
                    rtDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(ta.X, ta.Y - fromRadius); td = new PointF(fa.X, fa.Y); };
                    balDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(fa.X, fa.Y + toRadius/2); td = new PointF(ta.X, ta.Y - fromRadius/2); };
                    break;
                case BorderType.Bottom:
                    fstOff = -1;
                    if (IsDottedLine(borderStyle))
                    {
                        from = new PointF(
                            controlBounds.Left - LineCapOffset(borderWidth, clientRect.Left, controlBounds.Left),
                            controlBounds.Bottom);
                        to = new PointF(
                            controlBounds.Right + LineCapOffset(borderWidth, clientRect.Right, controlBounds.Right),
                            controlBounds.Bottom);
                    }
                    else if (borderWidth > SmallestPenWidth)
                    {
                        from = new PointF(clientRect.Left, controlBounds.Bottom);
                        to = new PointF(clientRect.Right, controlBounds.Bottom);
                    }
                    else
                    {
                        from = new PointF(controlBounds.Left, controlBounds.Bottom);
                        to = new PointF(controlBounds.Right, controlBounds.Bottom);
                    }
                    angOff = 45;
                    rtDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(ta.X - fromRadius, ta.Y - fromRadius); td = new PointF(fa.X, fa.Y - toRadius); };
                    balDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(fa.X + toRadius/2, fa.Y); td = new PointF(ta.X - fromRadius/2, ta.Y);};
                    break;
                case BorderType.Right:
                    sndOff = -1;
                    if (IsDottedLine(borderStyle))
                    {
                        from = new PointF(controlBounds.Right,
                            controlBounds.Top - LineCapOffset(borderWidth, clientRect.Top, controlBounds.Top));
                        to = new PointF(controlBounds.Right,
                            controlBounds.Bottom + LineCapOffset(borderWidth, clientRect.Bottom, controlBounds.Bottom));
                    }
                    else if (borderWidth > SmallestPenWidth)
                    {
                        from = new PointF(controlBounds.Right, clientRect.Top);
                        to = new PointF(controlBounds.Right, clientRect.Bottom);
                    }
                    else
                    {
                        from = new PointF(controlBounds.Right, controlBounds.Top);
                        to = new PointF(controlBounds.Right, controlBounds.Bottom);
                    }
                    angOff = 315;
                    rtDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(from.X - fromRadius, from.Y); td = new PointF(ta.X - toRadius, ta.Y - toRadius); };
                    balDerv = (PointF fa, PointF ta, out PointF fd, out PointF td) => { fd = new PointF(fa.X, fa.Y + fromRadius / 2); td = new PointF(ta.X, ta.Y - toRadius / 2); };
                    break;
            }

            // The pen's width and dash come from the style, and the using block disposes it after
            // every pass for this side.
            using (var pen = CreateBorderPen(canvas, borderStyle, borderColor, borderWidth))
            {
                Color primaryColor, secondaryColor;
                CalculatePenColors(borderStyle, border, borderColor, out primaryColor, out secondaryColor);
                pen.Color = primaryColor;
                // For wide Double borders the pen is already a third of the width. The line moves
                // outward by w/3 and is drawn, then moves inward by 2w/3 and is drawn again. With
                // w = 30, two 10-wide strokes cover -15..-5 and 5..15 around the original line,
                // leaving a 10-wide gap. Narrow Double borders draw one w/3 stroke.
                if (borderWidth > SmallestPenWidth && borderStyle == BorderDrawingStyle.Double)
                {
                    var offset = borderWidth / 3;
                    from.X -= sndOff * offset;
                    from.Y -= fstOff * offset;
                    to.X -= sndOff * offset;
                    to.Y -= fstOff * offset;
                    DrawBorderSide(canvas, pen, from, to, fromRadius, toRadius, angOff, rtDerv, balDerv);

                    from.X += sndOff * offset * 2;
                    from.Y += fstOff * offset * 2;
                    to.X += sndOff * offset * 2;
                    to.Y += fstOff * offset * 2;
                    DrawBorderSide(canvas, pen, from, to, fromRadius, toRadius, angOff, rtDerv, balDerv);
                }
                else
                {
                    DrawBorderSide(canvas, pen, from, to, fromRadius, toRadius, angOff, rtDerv, balDerv);
                }
                // A secondary colour exists only for Outset and Ridge, as CalculatePenColors
                // returns it. A half-width stroke is laid along the display rectangle edge, pushed
                // outward by a quarter of the width. With w = 40, a 20-wide stroke sits 10 outside
                // displayRect.
                if (borderWidth > SmallestPenWidth && secondaryColor != Color.Empty)
                {
                    var width = borderWidth / 2;
                    var offset = width / 2;
                    switch (border)
                    {
                        case BorderType.Top:
                            from.Y = to.Y = displayRect.Top - offset;
                            break;
                        case BorderType.Left:
                            from.X = to.X = displayRect.Left - offset;
                            break;
                        case BorderType.Bottom:
                            from.Y = to.Y = displayRect.Bottom + offset;
                            break;
                        case BorderType.Right:
                            from.X = to.X = displayRect.Right + offset;
                            break;
                    }
                    pen.Color = secondaryColor;
                    pen.Width = width;
                    DrawBorderSide(canvas, pen, from, to, fromRadius, toRadius, angOff, rtDerv, balDerv);
                }

                // Groove always adds a 15-wide stroke 5 units inside the client edge, whatever the
                // border width. Its colour is Dark(color, 0), that is, luminance scaled by 0.667.
                if (borderStyle == BorderDrawingStyle.Groove)
                {
                    switch (border)
                    {
                        case BorderType.Top:
                            from.Y = to.Y = clientRect.Top + 5;
                            break;
                        case BorderType.Left:
                            from.X = to.X = clientRect.Left + 5;
                            break;
                        case BorderType.Bottom:
                            from.Y = to.Y = clientRect.Bottom - 5;
                            break;
                        case BorderType.Right:
                            from.X = to.X = clientRect.Right - 5;
                            break;
                    }
                    pen.Color = Dark(borderColor, .0f);
                    pen.Width = 15;
                    DrawBorderSide(canvas, pen, from, to, fromRadius, toRadius, angOff, rtDerv, balDerv);
                }
            }
        }

        /// <summary>
        /// Maps a side's endpoints to a derived pair. RenderBorder uses one instance for the arc
        /// box origins and another for the shortened straight segment.
        /// </summary>
        private delegate void PointsDerive(PointF from, PointF to, out PointF fromDerived, out PointF toDerived);

        /// <summary>
        /// Builds a closed polygon for one side. The outer corners sit on the client rectangle, and
        /// each inner corner is moved inward by half the adjacent radius but never less than to the
        /// display rectangle edge. With clientRect.Left 0 and displayRect.Left 20, radius 0 gives x
        /// 20 and radius 100 gives x 50. Any value outside the four sides throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static PathEx GetBorderClipPath(BorderType border, float fromRadius, float toRadius, RectangleF clientRect, RectangleF displayRect)
        {
            Numerics.Vector2[] points;
            switch (border)
            {
                case BorderType.Left:
                    points = new[]
                    {
                        new Numerics.Vector2(clientRect.Left, clientRect.Top),
                        new Numerics.Vector2(Math.Max(clientRect.Left + toRadius/2, displayRect.Left),
                            Math.Max(clientRect.Top + toRadius/2, displayRect.Top)),
                        new Numerics.Vector2(Math.Max(clientRect.Left + fromRadius/2, displayRect.Left),
                            Math.Min(clientRect.Bottom - fromRadius/2, displayRect.Bottom)),
                        new Numerics.Vector2(clientRect.Left, clientRect.Bottom)
                    };
                    // Only the Left side does this. When either radius is non-zero, points 10
                    // units left of the client edge are added at top and bottom, widening the clip
                    // outward.
                    if (fromRadius > 0 || toRadius > 0)
                    {
                        var pList = new List<Numerics.Vector2>(points);
                        pList.Insert(0, new Numerics.Vector2(clientRect.Left - 10, clientRect.Top));
                        pList.Add(new Numerics.Vector2(clientRect.Left - 10, clientRect.Bottom));
                        points = pList.ToArray();
                    }
                    break;
                case BorderType.Top:
                    points = new[]
                    {
                        new Numerics.Vector2(clientRect.Left, clientRect.Top),
                        new Numerics.Vector2(clientRect.Right, clientRect.Top),
                        new Numerics.Vector2(Math.Min(clientRect.Right - toRadius/2, displayRect.Right),
                            Math.Max(clientRect.Top + toRadius/2, displayRect.Top)),
                        new Numerics.Vector2(Math.Max(clientRect.Left + fromRadius/2, displayRect.Left),
                            Math.Max(clientRect.Top + fromRadius/2, displayRect.Top))
                    };
                    break;
                case BorderType.Right:
                    points = new[]
                    {
                        new Numerics.Vector2(clientRect.Right, clientRect.Bottom),
                        new Numerics.Vector2(Math.Min(clientRect.Right - toRadius/2, displayRect.Right),
                            Math.Min(clientRect.Bottom - toRadius/2, displayRect.Bottom)),
                        new Numerics.Vector2(Math.Min(clientRect.Right - fromRadius/2, displayRect.Right),
                            Math.Max(clientRect.Top + fromRadius/2, displayRect.Top)),
                        new Numerics.Vector2(clientRect.Right, clientRect.Top)
                    };
                    break;
                case BorderType.Bottom:
                    points = new[]
                    {
                        new Numerics.Vector2(clientRect.Left, clientRect.Bottom),
                        new Numerics.Vector2(Math.Max(clientRect.Left + toRadius/2, displayRect.Left),
                            Math.Min(clientRect.Bottom - toRadius/2, displayRect.Bottom)),
                        new Numerics.Vector2(Math.Min(clientRect.Right - fromRadius/2, displayRect.Right),
                            Math.Min(clientRect.Bottom - fromRadius/2, displayRect.Bottom)),
                        new Numerics.Vector2(clientRect.Right, clientRect.Bottom)
                    };
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(border), border, null);
            }
            var path = new PathEx();
            path.AddLines(points);
            path.CloseAllFigures();
            return path;
        }

        /// <summary>
        /// Builds one L-shaped five-point polygon covering two adjacent sides, with the inner
        /// corners pulled in by half the radii as in GetBorderClipPath. Only four ordered pairs
        /// assign points: Top+Left, Bottom+Right, Bottom+Left and Right+Top.
        /// </summary>
        private static PathEx GetBordersCornerClipPath(Core.Rendering.Internal.BorderSpec border1, Core.Rendering.Internal.BorderSpec border2, RectangleF clientRect, RectangleF displayRect)
        {
            Numerics.Vector2[] points = null;
            if (border1.Position == BorderType.Top && border2.Position == BorderType.Left)
            {
                points = new[]
                {
                    new Numerics.Vector2(Math.Max(clientRect.Left + border2.Radius.Width/2, displayRect.Left),
                        Math.Min(clientRect.Bottom - border2.Radius.Width/2, displayRect.Bottom)),
                    new Numerics.Vector2(clientRect.Left, clientRect.Bottom),
                    new Numerics.Vector2(clientRect.Left, clientRect.Top),
                    new Numerics.Vector2(clientRect.Right, clientRect.Top),
                    new Numerics.Vector2(Math.Min(clientRect.Right - border1.Radius.Height/2, displayRect.Right),
                        Math.Max(clientRect.Top + border1.Radius.Height/2, displayRect.Top))
                };
            }
            if (border1.Position == BorderType.Bottom && border2.Position == BorderType.Right)
            {
                points = new[]
                {
                    new Numerics.Vector2(Math.Min(clientRect.Right - border2.Radius.Width/2, displayRect.Right),
                        Math.Max(clientRect.Top + border2.Radius.Width/2, displayRect.Top)),
                    new Numerics.Vector2(clientRect.Right, clientRect.Top),
                    new Numerics.Vector2(clientRect.Right, clientRect.Bottom),
                    new Numerics.Vector2(clientRect.Left, clientRect.Bottom),
                    new Numerics.Vector2(Math.Max(clientRect.Left + border1.Radius.Height/2, displayRect.Left),
                        Math.Min(clientRect.Bottom - border1.Radius.Height/2, displayRect.Bottom))
                };
            }
            if (border1.Position == BorderType.Bottom && border2.Position == BorderType.Left)
            {
                points = new[]
                {
                    new Numerics.Vector2(Math.Max(clientRect.Left + border2.Radius.Height/2, displayRect.Left),
                        Math.Max(clientRect.Top + border2.Radius.Height/2, displayRect.Top)),
                    new Numerics.Vector2(clientRect.Left, clientRect.Top),
                    new Numerics.Vector2(clientRect.Left, clientRect.Bottom),
                    new Numerics.Vector2(clientRect.Right, clientRect.Bottom),
                    new Numerics.Vector2(Math.Min(clientRect.Right - border1.Radius.Width/2, displayRect.Right),
                        Math.Min(clientRect.Bottom - border1.Radius.Width/2, displayRect.Bottom))
                };
            }
            if (border1.Position == BorderType.Right && border2.Position == BorderType.Top)
            {
                points = new[]
                {
                    new Numerics.Vector2(Math.Max(clientRect.Left + border2.Radius.Width/2, displayRect.Left),
                        Math.Max(clientRect.Top + border2.Radius.Width/2, displayRect.Top)),
                    new Numerics.Vector2(clientRect.Left, clientRect.Top),
                    new Numerics.Vector2(clientRect.Right, clientRect.Top),
                    new Numerics.Vector2(clientRect.Right, clientRect.Bottom),
                    new Numerics.Vector2(Math.Min(clientRect.Right - border1.Radius.Height/2, displayRect.Right),
                        Math.Min(clientRect.Bottom - border1.Radius.Height/2, displayRect.Bottom))
                };
            }
            var path = new PathEx();
            path.AddLines(points);
            path.CloseAllFigures();
            return path;
        }

        /// <summary>
        /// Clipping is applied to wide borders that meet a neighbour needing an intersection clip,
        /// and to any border when corners are rounded; &amp;&amp; binds tighter than ||. The
        /// polygon from GetBorderClipPath is applied only for the duration of the draw via
        /// WithClip.
        /// </summary>
        private static void RenderBorder(IDrawingCanvas canvas, Core.Rendering.Internal.BorderSpec border, RectangleF areaRect, RectangleF clientRect,
            RectangleF displayRect, IEnumerable<Core.Rendering.Internal.BorderSpec> otherBorders, bool hasRoundedCorners)
        {
            if (border.Width > SmallestPenWidth && otherBorders.Any(b => NeedIntersectionClip(b, border)) ||
                hasRoundedCorners)
            {
                var path = GetBorderClipPath(border.Position, border.Radius.Width, border.Radius.Height, clientRect, displayRect);
                canvas.WithClip(path, () =>
                {
                    RenderBorder(canvas, border.Position, border.Width, border.Style, border.Color, areaRect, clientRect,
                        displayRect, border.Radius);
                });
            }
            else
            {
                RenderBorder(canvas, border.Position, border.Width, border.Style, border.Color, areaRect, clientRect,
                    displayRect, border.Radius);
            }
        }

        /// <summary>
        /// No clip is needed for opposite sides, when either side is dashed or dotted, or when both
        /// share a colour and are single-line styles. For example, a red Solid top next to a red
        /// Double left still needs a clip because Double is not single-line.
        /// </summary>
        private static bool NeedIntersectionClip(Core.Rendering.Internal.BorderSpec b1, Core.Rendering.Internal.BorderSpec b2)
        {
            if (IsOpposite(b1.Position, b2.Position)) return false;
            if (IsDottedLine(b1.Style) || IsDottedLine(b2.Style)) return false;
            if (b1.Color == b2.Color && IsSingleLine(b1.Style) && IsSingleLine(b2.Style)) return false;
            return true;
        }

        private static bool IsOpposite(BorderType b1, BorderType b2) 
        {
            // Detects opposite sides by comparing the sum of the enum values with Left+Right or
            // Top+Bottom. This depends on no other pair of distinct sides producing either sum.
            return b1 != b2 && (((int) b1 + (int) b2) == (int) BorderType.Left + (int) BorderType.Right || ((int) b1 + (int) b2) == (int) BorderType.Top + (int) BorderType.Bottom);
        }

        /// <summary>
        /// Solid and the four dash/dot styles count as one stroke. Double, Inset, Outset, Ridge,
        /// Groove and the others do not.
        /// </summary>
        private static bool IsSingleLine(BorderDrawingStyle style)
        {
            return style == BorderDrawingStyle.Solid || style == BorderDrawingStyle.DashDot || style == BorderDrawingStyle.DashDotDot ||
                   style == BorderDrawingStyle.Dash || style == BorderDrawingStyle.Dotted;
        }

        private static bool IsDottedLine(BorderDrawingStyle style)
        {
            return style == BorderDrawingStyle.DashDot || style == BorderDrawingStyle.DashDotDot || style == BorderDrawingStyle.Dash || style == BorderDrawingStyle.Dotted;
        }

        /// <summary>
        /// Distance between the two rectangle edges minus half the pen width. With edges 10 apart,
        /// width 4 gives an extension of 8, and width 20 gives 0.
        /// </summary>
        private static float LineCapOffset(float borderWidth, float outer, float inner)
        {
            return Math.Abs(inner - outer) - borderWidth/2f;
        }


        /// <summary>
        /// Draws two or three sides of one group as a single polyline, using the first spec's
        /// width, style and colour. It reads the From/To points that GetBorderFromTo writes onto
        /// the specs. Group sizes other than 2 and 3 draw nothing.
        /// </summary>
        private static void RenderBorderPolyline(IDrawingCanvas canvas, Core.Rendering.Internal.BorderSpec[] borderGroup,
            Core.Rendering.Internal.BorderSpec bottomBorder, Core.Rendering.Internal.BorderSpec rightBorder, Core.Rendering.Internal.BorderSpec topBorder, Core.Rendering.Internal.BorderSpec leftBorder, RectangleF areaRect, RectangleF clientRect)
        {
            List<PointF> linePoints = new List<PointF>();

            // For three sides, the absent side is found by removing every present position from
            // the four-item list. The remaining three are then walked as a U shape that is open on
            // the absent side.
            if (borderGroup.Length == 3)
            {
                // Find the border without
                var sortedEnum = new List<BorderType>();

                // all four borders
                sortedEnum.Add(BorderType.Bottom);
                sortedEnum.Add(BorderType.Left);
                sortedEnum.Add(BorderType.Right);
                sortedEnum.Add(BorderType.Top);

                //remove this border without
                sortedEnum.RemoveAll(bt => borderGroup.Any(b => b.Position == bt));
                switch (sortedEnum.First())
                {
                    // Top is absent: left and right run over the client rectangle's vertical
                    // extent, and bottom over the full area width. The polyline goes from the top
                    // of the left side, through both bottom corners, to the top of the right side.
                    case BorderType.Top:
                        GetBorderFromTo(leftBorder, areaRect, clientRect);
                        GetBorderFromTo(bottomBorder, areaRect, areaRect);
                        GetBorderFromTo(rightBorder, areaRect, clientRect);

                        linePoints.Add(leftBorder.From);
                        linePoints.Add(bottomBorder.From);
                        linePoints.Add(bottomBorder.To);
                        linePoints.Add(rightBorder.From);

                        break;
                    case BorderType.Bottom:
                        GetBorderFromTo(leftBorder, areaRect, clientRect);
                        GetBorderFromTo(topBorder, areaRect, areaRect);
                        GetBorderFromTo(rightBorder, areaRect, clientRect);

                        linePoints.Add(leftBorder.To);
                        linePoints.Add(topBorder.From);
                        linePoints.Add(topBorder.To);
                        linePoints.Add(rightBorder.To);

                        break;
                    case BorderType.Left:
                        GetBorderFromTo(topBorder, areaRect, clientRect);
                        GetBorderFromTo(rightBorder, areaRect, areaRect);
                        GetBorderFromTo(bottomBorder, areaRect, clientRect);

                        linePoints.Add(topBorder.From);
                        linePoints.Add(rightBorder.From);
                        linePoints.Add(rightBorder.To);
                        linePoints.Add(bottomBorder.From);

                        break;
                    case BorderType.Right:
                        GetBorderFromTo(topBorder, areaRect, clientRect);
                        GetBorderFromTo(leftBorder, areaRect, areaRect);
                        GetBorderFromTo(bottomBorder, areaRect, clientRect);

                        linePoints.Add(topBorder.To);
                        linePoints.Add(leftBorder.From);
                        linePoints.Add(leftBorder.To);
                        linePoints.Add(bottomBorder.To);

                        break;
                }

                DrawLines(canvas, borderGroup[0].Width, borderGroup[0].Style, borderGroup[0].Color, linePoints.ToArray());
            }

            // For two sides, only four ordered pairs are recognised: Top+Left, Bottom+Right,
            // Bottom+Left and Right+Top. The vertical side spans the whole area, with one end cut
            // back to the client edge, and the result is a three-point corner.
            if (borderGroup.Length == 2)
            {
                #region Draw borders that are on same side

                if (borderGroup[0].Position == BorderType.Top && borderGroup[1].Position == BorderType.Left)
                {
                    GetBorderFromTo(leftBorder, areaRect, areaRect);
                    GetBorderFromTo(topBorder, areaRect, clientRect);

                    leftBorder.To = new PointF(leftBorder.To.X, clientRect.Bottom);

                    linePoints.Add(leftBorder.To);
                    linePoints.Add(leftBorder.From);
                    linePoints.Add(topBorder.To);
                }

                if (borderGroup[0].Position == BorderType.Bottom && borderGroup[1].Position == BorderType.Right)
                {
                    GetBorderFromTo(rightBorder, areaRect, areaRect);
                    GetBorderFromTo(bottomBorder, areaRect, clientRect);

                    rightBorder.From = new PointF(rightBorder.From.X, clientRect.Y);

                    linePoints.Add(rightBorder.From);
                    linePoints.Add(rightBorder.To);
                    linePoints.Add(bottomBorder.From);
                }

                if (borderGroup[0].Position == BorderType.Bottom && borderGroup[1].Position == BorderType.Left)
                {
                    GetBorderFromTo(leftBorder, areaRect, areaRect);
                    GetBorderFromTo(bottomBorder, areaRect, clientRect);


                    leftBorder.From = new PointF(leftBorder.From.X, clientRect.Y);

                    linePoints.Add(leftBorder.From);
                    linePoints.Add(leftBorder.To);
                    linePoints.Add(bottomBorder.To);
                }

                if (borderGroup[0].Position == BorderType.Right && borderGroup[1].Position == BorderType.Top)
                {
                    GetBorderFromTo(rightBorder, areaRect, areaRect);
                    GetBorderFromTo(topBorder, areaRect, clientRect);

                    rightBorder.To = new PointF(rightBorder.To.X, clientRect.Bottom);

                    linePoints.Add(topBorder.From);
                    linePoints.Add(rightBorder.From);
                    linePoints.Add(rightBorder.To);
                }

                // Pairs that match none of the four cases leave the list empty, so nothing is
                // drawn.
                if (linePoints.Count > 0)
                {
                    DrawLines(canvas, borderGroup[0].Width, borderGroup[0].Style, borderGroup[0].Color, linePoints.ToArray());
                }


                #endregion
            }
        }

        /// <summary>
        /// Draws the shortened straight part of a side and then a 45-degree arc at each end whose
        /// radius is positive, each in a radius-sized box at the derived origin. A null arc
        /// delegate, which is left when the side is not one of the four, draws nothing.
        /// </summary>
        private static void DrawBorderSide(IDrawingCanvas canvas, PenEx pen, PointF from, PointF to, float fromRadius,
            float toRadius, float fromAngle, PointsDerive arcDeriveMethod, PointsDerive sideDeriveMethod)
        {
            if (arcDeriveMethod == null)
                return; 

            PointF fromDerived, toDerived;
            arcDeriveMethod(from, to, out fromDerived, out toDerived);
            PointF from2, to2;
            sideDeriveMethod(from, to, out from2, out to2);
            canvas.DrawLine(pen, from2, to2);

            if (fromRadius > 0)
            {
                var path = new PathEx();
                path.AddArc(fromDerived.X, fromDerived.Y, fromRadius, fromRadius, fromAngle, 45);
                canvas.DrawAndFillPath(pen, null, path);
            }
            if (toRadius > 0)
            {
                var path = new PathEx();
                path.AddArc(toDerived.X, toDerived.Y, toRadius, toRadius, fromAngle + 45, 45);
                canvas.DrawAndFillPath(pen, null, path);
            }
        }

        /// <summary>
        /// Writes a side's endpoints: the fixed coordinate comes from controlBounds and the span
        /// along the side from the second rectangle. Passing the area rectangle twice gives the
        /// full-length side that RenderBorderPolyline uses for the bar of a U.
        /// </summary>
        private static void GetBorderFromTo(Core.Rendering.Internal.BorderSpec border, RectangleF controlBounds, RectangleF clientRect)
        {
            switch (border.Position)
            {
                case BorderType.Top:
                    border.From = new PointF(clientRect.Left, controlBounds.Top);
                    border.To = new PointF(clientRect.Right, controlBounds.Top);
                    break;
                case BorderType.Left:
                    border.From = new PointF(controlBounds.Left, clientRect.Top);
                    border.To = new PointF(controlBounds.Left, clientRect.Bottom);
                    break;
                case BorderType.Bottom:
                    border.From = new PointF(clientRect.Left, controlBounds.Bottom);
                    border.To = new PointF(clientRect.Right, controlBounds.Bottom);
                    break;
                case BorderType.Right:
                    border.From = new PointF(controlBounds.Right, clientRect.Top);
                    border.To = new PointF(controlBounds.Right, clientRect.Bottom);
                    break;
            }
        }

        /// <summary>
        /// Strokes the whole rectangle with one styled pen. For Double this gives a single w/3
        /// stroke, because CreateBorderPen divides the width.
        /// </summary>
        private static void RenderRectangle(IDrawingCanvas canvas, float borderWidth,
            BorderDrawingStyle borderStyle, Color borderColor, RectangleF areaRect)
        {
            if (borderStyle == BorderDrawingStyle.Default)
                return;

            using (var pen = CreateBorderPen(canvas, borderStyle, borderColor, borderWidth))
                canvas.DrawRectangle(pen, areaRect);
        }

        /// <summary>
        /// For Double, the ellipse is inflated by w/3 and drawn, then shrunk by 2w/3 (a net -w/3),
        /// and the final call draws the inner ring. With w = 30, the rings sit 10 outside and 10
        /// inside the client rectangle. Other styles draw once at the client rectangle.
        /// </summary>
        private static void RenderEllipse(IDrawingCanvas canvas, float borderWidth,
            BorderDrawingStyle borderStyle, Color borderColor, RectangleF clientRect)
        {
            if (borderStyle == BorderDrawingStyle.Default)
                return;

            using (var pen = CreateBorderPen(canvas, borderStyle, borderColor, borderWidth))
            {
                if (borderStyle == BorderDrawingStyle.Double)
                {
                    clientRect.Inflate(borderWidth/3, borderWidth/3);
                    canvas.DrawEllipse(pen, clientRect);
                    clientRect.Inflate(-borderWidth/3*2, -borderWidth/3*2);
                }

                canvas.DrawEllipse(pen, clientRect);
            }
        }

        /// <summary>
        /// Strokes a connected polyline with the border pen, unless the style is Default.
        /// </summary>
        internal static void DrawLines(IDrawingCanvas canvas, float borderWidth, BorderDrawingStyle borderStyle, Color borderColor, PointF[] lines)
        {
            if (borderStyle == BorderDrawingStyle.Default)
                return;

            using (var pen = CreateBorderPen(canvas, borderStyle, borderColor, borderWidth))
                canvas.DrawLines(pen, lines);
        }

        /// <summary>
        /// Dotted gets round caps and round dash caps. The other dash styles get square caps, and
        /// Double shrinks to a third of the width. The 3D and Solid styles, and any style not
        /// listed, keep a plain pen of the given colour and width.
        /// </summary>
        private static PenEx CreateBorderPen(IDrawingCanvas canvas, BorderDrawingStyle style, Color color, float width)
        {
            var pen = canvas.CreatePen(color, width);
            switch (style)
            {
                case BorderDrawingStyle.Dotted:
                    pen.DashStyle = PenStyleEx.Dot;
                    pen.DashCap = DashCap.Round;
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    break;
                case BorderDrawingStyle.Dash:
                    pen.DashStyle = PenStyleEx.Dash;
                    pen.StartCap = LineCap.Square;
                    pen.EndCap = LineCap.Square;
                    break;
                case BorderDrawingStyle.Double:
                    pen.Width = width/3;
                    break;
                case BorderDrawingStyle.Outset:
                case BorderDrawingStyle.Ridge:
                case BorderDrawingStyle.Solid:
                case BorderDrawingStyle.Inset:
                case BorderDrawingStyle.Groove:
                    break;
                case BorderDrawingStyle.DashDot:
                    pen.DashStyle = PenStyleEx.DashDot;
                    pen.StartCap = LineCap.Square;
                    pen.EndCap = LineCap.Square;
                    break;
                case BorderDrawingStyle.DashDotDot:
                    pen.DashStyle = PenStyleEx.DashDotDot;
                    pen.StartCap = LineCap.Square;
                    pen.EndCap = LineCap.Square;
                    break;
            }
            return pen;
        }

        /// <summary>
        /// Darkens by scaling luminance with (1 - p) * 0.667. p = 0 gives 0.667 and p = 0.2 gives
        /// 0.5336. Negative p lightens relative to p = 0 but still darkens the base colour while p
        /// stays above about -0.5.
        /// </summary>
        internal static Color Dark(Color baseColor, float percOfDark)
        {
            HlsRgb hlsRgb = new HlsRgb(baseColor);
            return hlsRgb.DarkenColor((1 - percOfDark) * 0.667f);
        }

        /// <summary>
        /// Outset puts the darker colour as primary on top/left, and Ridge on bottom/right. The
        /// other sides keep the base colour, with Dark(0.2) as secondary. Groove/WindowInset darken
        /// top/left and Inset darkens bottom/right, with no secondary. None becomes transparent.
        /// Color.Empty as secondary tells RenderBorder to skip the strip.
        /// </summary>
        internal static void CalculatePenColors(BorderDrawingStyle style, BorderType border, Color borderColor, out Color primaryColor, out Color secondaryColor)
        {
            primaryColor = borderColor;
            secondaryColor = Color.Empty;
            switch (style)
            {
                case BorderDrawingStyle.None:
                    primaryColor = Color.Transparent;
                    break;
                case BorderDrawingStyle.Outset:
                    secondaryColor = Dark(borderColor, 0.2f);
                    if (border == BorderType.Top || border == BorderType.Left)
                    {
                        primaryColor = secondaryColor;
                        secondaryColor = Dark(borderColor, -0.1f);
                    }
                    break;
                case BorderDrawingStyle.Ridge:
                    secondaryColor = Dark(borderColor, 0.2f);
                    if (border == BorderType.Bottom || border == BorderType.Right)
                    {
                        primaryColor = secondaryColor;
                        secondaryColor = Dark(borderColor, -0.1f);
                    }
                    break;
                case BorderDrawingStyle.WindowInset:
                case BorderDrawingStyle.Groove:
                    if (border == BorderType.Top || border == BorderType.Left)
                        primaryColor = Dark(borderColor, 0.2f);
                    break;
                case BorderDrawingStyle.Inset:
                    if (border == BorderType.Bottom || border == BorderType.Right)
                        primaryColor = Dark(borderColor, 0.2f);
                    break;
            }
        }

        #endregion

        #region GetGradientType

        /// <summary>
        /// Enum.Parse also accepts numeric strings. A null string throws ArgumentNullException,
        /// which derives from ArgumentException, so it also yields None.
        /// </summary>
        private static GradientType ParseGradientType(IStyle style)
        {
            try
            {
                return (GradientType)Enum.Parse(typeof(GradientType), style.BackgroundGradientType, true);
            }
            catch (ArgumentException)
            {
                return GradientType.None;
            }
        }

        #endregion

        /// <summary>
        /// Creates a solid or gradient brush depending on the background color and the background gradient type set on the style.
        /// </summary>
        /// <param name="canvas">the canvas used for brush creation</param>
        /// <param name="style">The style graphic properties</param>
        /// <param name="boundRectEx">the rectangle that the gradient would be stretched to; if too small to apply gradient properly, a solid brush is created</param>
        /// <param name="backgroundExist">true if brush is not transparent</param>
        /// <returns>A brush configured accordingly</returns>
        public static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx, out bool backgroundExist)
        {
            // Zero transparency is passed through to the full overload.
            return CreateBrush(canvas, style, boundRectEx, 0, out backgroundExist);
        }

        /// <summary>
        /// Creates a solid or gradient brush depending on the background color and the background gradient type set on the style.
        /// </summary>
        /// <param name="canvas">the canvas used for brush creation</param>
        /// <param name="style">The style graphic properties</param>
        /// <param name="boundRectEx">the rectangle that the gradient would be stretched to; if too small to apply gradient properly, a solid brush is created</param>
        /// <returns>A brush configured accordingly</returns>
        public static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx, double transparency)
        {
            bool backgroundExist;
            return CreateBrush(canvas, style, boundRectEx, transparency, out backgroundExist);
        }

        /// <summary>
        /// Creates a solid or gradient brush depending on the background color and the background gradient type set on the style.
        /// </summary>
        /// <param name="canvas">the canvas used for brush creation</param>
        /// <param name="style">The style graphic properties</param>
        /// <param name="boundRectEx">the rectangle that the gradient would be stretched to; if too small to apply gradient properly, a solid brush is created</param>
        /// <param name="backgroundExist">true if brush is not transparent</param>
        /// <returns>A brush configured accordingly</returns>
        public static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx, double transparency, out bool backgroundExist)
        {
            // Picks the gradient type, applies the transparency to both colours, and builds the
            // brush over the bounding rectangle. The two centre types share a blend with factors
            // 0, 1, 0 at positions 0, 0.5 and 1. Unparsable or None types give a solid brush in
            // the background colour.
            GradientType gradientType = ParseGradientType(style);

            RectangleF boundRect = new RectangleF(boundRectEx.X, boundRectEx.Y, boundRectEx.Width, boundRectEx.Height);

            BrushEx brushEx;
            BlendEx blend = null;

            if (gradientType == GradientType.HorizontalCenter || gradientType == GradientType.VerticalCenter)
            {
                blend = new BlendEx
                {
                    Positions = new[] { 0f, .5f, 1f },
                    Factors = new[] { 0f, 1f, 0f }
                };
            }

            Color color1 = ColorExtension.ApplyTransparency(ColorExtension.ToColor(style.BackgroundColor), transparency);
            Color color2 = ColorExtension.ApplyTransparency(ColorExtension.ToColor(style.BackgroundGradientEndColor), transparency);

            // The background exists if the start colour is visible, or if a gradient is set and
            // its end colour is visible; && binds before ||.
            backgroundExist = !color1.IsTransparent() || gradientType != GradientType.None && !color2.IsTransparent();

            switch (gradientType)
            {
                case GradientType.None:
                default:
                    brushEx = canvas.CreateSolidBrush(color1);
                    break;
                case GradientType.LeftRight:
                    brushEx = canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Right, boundRect.Top), color1, color2, null);
                    break;
                case GradientType.VerticalCenter:
                    // VerticalCenter runs the blended gradient left to right, and HorizontalCenter
                    // runs it top to bottom.
                    brushEx = canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Right, boundRect.Top), color1, color2, blend);
                    break;
                case GradientType.TopBottom:
                    brushEx = canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Left, boundRect.Bottom), color1, color2, null);
                    break;
                case GradientType.HorizontalCenter:
                    brushEx = canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Left, boundRect.Bottom), color1, color2, blend);
                    break;
                case GradientType.DiagonalLeft:
                    brushEx = canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top), new PointF(boundRect.Right, boundRect.Bottom), color1, color2, null);
                    break;
                case GradientType.DiagonalRight:
                    brushEx = canvas.CreateLinearGradientBrush(new PointF(boundRect.Right, boundRect.Top), new PointF(boundRect.Left, boundRect.Bottom), color1, color2, null);
                    break;
                case GradientType.Center:
                    // exact expansion ratio is (sqrt(2)-1)/2
                    float ratio = ((float)(Math.Sqrt(2) - 1) / 2);
                    // created the expanded rectangle from which we'll get the center of the radial brush
                    RectangleF bounds2 = RectangleF.Inflate(boundRect, boundRect.Width * ratio, boundRect.Height * ratio);
                    PointF center = new PointF(bounds2.X + (bounds2.Width / 2), bounds2.Y + (bounds2.Height / 2));
                    brushEx = canvas.CreateRadialGradientBrush(center, bounds2.Width / 2, bounds2.Height / 2, color1, color2);
                    break;
            }

            return brushEx;
        }

        #region Toggle image

        public static readonly float ToggleImageWidth = 135;
        public static readonly float ToggleImageHeight = 135;
        public static readonly float ToggleImageTopOffset = 60;
        public static readonly float ToggleImageLeftOffset = -30;

        /// <summary>
        /// Reports whether the toggle image belongs on this area. It requires a target device that
        /// supports interactive sorting/toggling, the first fragment in both directions, and a
        /// report item that is a toggle controller with IsToggle set.
        /// </summary>
        internal static bool IsToggleItemArea(GraphicsRenderContext context, ILayoutArea area)
        {
            if (context.TargetDevice == null)
                return false;

            DeviceCapabilities toggleCaps = context.TargetDevice[Features.FeatureInteractiveSortingToggling];
            if (!toggleCaps.Supported)
                return false;

            if (!area.IsFirstHorizontally || !area.IsFirstVertically)
                return false;

            IToggleController controller = area.ReportItem as IToggleController;
            return (controller != null && controller.IsToggle);
        }

        #endregion

        #region Sorting image

        public static readonly float SortingImageWidth = 240;
        public static readonly float SortingImageHeight = 240;
        public static readonly float SortingImageTextSpacing = 40;

        /// <summary>
        /// Same device and first-fragment checks as the toggle test, but requires a sorting
        /// controller that can sort.
        /// </summary>
        internal static bool IsSortingControllerArea(GraphicsRenderContext context, ILayoutArea area)
        {
            if (context.TargetDevice == null)
                return false;

            DeviceCapabilities toggleCaps = context.TargetDevice[Features.FeatureInteractiveSortingToggling];
            if (!toggleCaps.Supported)
                return false;

            if (!area.IsFirstHorizontally || !area.IsFirstVertically)
                return false;

            var controller = area.ReportItem as ISortingController;
            return (controller != null && controller.CanSort);
        }

        #endregion

        #region Evaluators

        /// <summary>
        /// A null style gives transparent for the background colours and black for the foreground.
        /// The foreground also passes black as ToColor's fallback.
        /// </summary>
        private static Color GetBackgroundColor(IStyle evaluator)
        {
            if (evaluator != null)
                return ColorExtension.ToColor(evaluator.BackgroundColor);

            return Color.Transparent;
        }

        private static Color GetBackgroundGradientEndColor(IStyle evaluator)
        {
            if (evaluator != null)
                return ColorExtension.ToColor(evaluator.BackgroundGradientEndColor);

            return Color.Transparent;
        }

        private static Color GetForegroundColor(IStyle evaluator)
        {
            if (evaluator != null)
                return ColorExtension.ToColor(evaluator.Color, Color.Black);

            return Color.Black;
        }

        #endregion
        /// <summary>
        /// Returns PenStyleEx base on passed string. If value is incorrect, null is returned.
        /// </summary>
        /// <param name="style">Pen style <see cref="ReportItemStyle.BorderStyle"/></param>
        /// <returns>The dash style.</returns>
        public static PenStyleEx? DashStyleFromString(String style)
        {
            // Delegates parsing to StyleParsers.ParseDashStyle.
            return Core.Rendering.Internal.StyleParsers.ParseDashStyle(style);
        }

        /// <summary>
        /// Apply the clipping path by intersecting it with the current clipping track
        /// </summary>
        /// <param name="canvas">IDrawingCanvas</param>
        /// <param name="clip">Path to intersect current clip with</param>
        public static void IntersectClip(this IDrawingCanvas canvas, Clip clip)
        {
            // A clip built from a path takes precedence. The rectangle is used only when no path
            // is set. No canvas state is pushed here, so callers bracket it themselves.
            if (clip.Path != null)
                canvas.IntersectClip(clip.Path);
            else
                canvas.IntersectClip(clip.Rect);
        }

        /// <summary>
        /// Clips to the area's rounding clip if there is one, fills the client rectangle, then
        /// draws the data visualizer or tiled background image. It pops state only if it pushed it,
        /// and returns the clip (or null) to RenderFrame's caller. Image placement uses the area's
        /// own position and size, not clientRect.
        /// </summary>
        private static Clip RenderBackground(IDrawingCanvas canvas, ITextMetricsProvider textMetrics, ILayoutArea area, IStyle style, RectangleF clientRect)
        {
            #region rounding clip

            var clip = Core.Rendering.Internal.LayoutAreaExtensions.CreateClip(area, clientRect);
            if (clip != null)
            {
                canvas.PushState();
                canvas.IntersectClip(clip);
            }
            #endregion
            #region background color
            // The brush is always disposed. The fill is issued only when CreateBrush reports a
            // visible colour.
            using (var brush = CreateBrush(canvas, style, clientRect, out bool backgroundExist))
            {
                if (backgroundExist)
                {
                    canvas.FillRectangle(brush, clientRect);
                }
            }
            #endregion


            #region Background Images

            if (Core.Rendering.Internal.StyleExtensions.HasBackgroundImage(area.GetStyle()))
            {
                // NoRepeat applies only when the area has no style. Otherwise an unparsable repeat
                // value falls back to Repeat.
                BackgroundRepeatOption repeatOption = BackgroundRepeatOption.NoRepeat;
                IStyle styleEvaluator = area.GetStyle();
                if (styleEvaluator != null)
                    repeatOption = Core.Rendering.Internal.StyleParsers.ParseBackgroundRepeat(styleEvaluator.BackgroundRepeat, BackgroundRepeatOption.Repeat);

                // The resource locator is taken from the report item, then from the section's
                // report, then a new DefaultResourceLocator.
                ResourceLocator resourceLocator = area.ReportItem?.GetService(typeof(ResourceLocator)) as ResourceLocator;
                if (resourceLocator == null)
                    resourceLocator = (area as ILayoutSection)?.Report.GetService(typeof(ResourceLocator)) as ResourceLocator;
                if (resourceLocator == null)
                    resourceLocator = new DefaultResourceLocator();

                if (DataVisualizerRenderer.IsDataVisualizer(area))
                {
                    DataVisualizerRenderer.Render((DataVisualizerInfo)area.GetStyle().BackgroundImageValue, canvas,
                        new RectangleF(area.Left, area.Top, area.Width, area.Height), resourceLocator, repeatOption);
                }
                else
                {
                    // The image service is looked up on the report item first, then on the
                    // section's report. Without one, no image is drawn.
                    var imageService = area.ReportItem?.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
                    if (imageService == null)
                    {
                        imageService = (area as ILayoutSection)?.Report.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
                    }

                    if (imageService != null)
                    {
                        ImageInfo drawImage = imageService.GetImageData(area, false);

                        if (drawImage != null && drawImage.Stream != null)
                        {
                            float areaWidth, areaHeight;
                            GetAreaRenderingExtents(area, out areaWidth, out areaHeight);
                            var rect = new RectangleF(area.Left, area.Top, areaWidth, areaHeight);
                            FillBackground(drawImage, canvas, rect, repeatOption, textMetrics, resourceLocator);
                        }
                    }
                }
            }
            #endregion

            if (clip != null)
            {
                canvas.PopState();
            }
            return clip;
        }

        /// <summary>
        /// Renders common elements of areas: background, borders, margins, etc.
        /// </summary>
        public static Clip RenderFrame(GraphicsRenderContext context, ILayoutArea area, bool doBackground, bool doBorders)
        {
            // Borders are drawn after the background so they paint over it. The returned clip
            // comes only from the background step, so a borders-only call returns null.
            if (!doBackground && !doBorders)
                return null;

            if (area == null)
                return null;

            var canvas = context.Canvas;
            var metrics = context.MetricsProvider;
            var style = area.GetStyle();
            float areaWidth, areaHeight;
            GetAreaRenderingExtents(area, out areaWidth, out areaHeight);

            float left = area.Left;
            float top = area.Top;
            RectangleF clientRect = new RectangleF(left, top, areaWidth, areaHeight);

            Clip clip = null;

            if (doBackground)
            {
                clip = RenderBackground(canvas, metrics, area, style, clientRect);
            }

            if (doBorders)
            {
                RenderBorders(canvas, area, style, clientRect);
            }

            return clip;
        }

        /// <summary>
        /// A null area yields zero extents and false. Otherwise the area's own width and height are
        /// returned with true.
        /// </summary>
        internal static bool GetAreaRenderingExtents(ILayoutArea area, out float areaWidth, out float areaHeight)
        {
            if (area == null)
            {
                areaWidth = areaHeight = 0f;
                return false;
            }

            areaWidth = area.Width;
            areaHeight = area.Height;

            return true;
        }


        /// <summary>
        /// Utility method to do a background fill with an image
        /// </summary>
        /// <param name="drawImage">Image to use as a fill background.</param>
        /// <param name="canvas">Canvas used to draw.</param>
        /// <param name="area">Current area.</param>
        /// <param name="repeatOption">Image repetition type for a background image.</param>
        /// <param name="textMetrics">not used</param>
        /// <param name="resourceLocator">not used</param>
        public static void FillBackground(ImageInfo drawImage, IDrawingCanvas canvas, RectangleF area, BackgroundRepeatOption repeatOption, ITextMetricsProvider textMetrics = null, ResourceLocator resourceLocator = null)
        {
            // Creates a canvas image from the stream, tiles it at its natural size over the
            // rectangle, and disposes it afterwards. A missing stream, or a null image from
            // CreateImage, draws nothing.
            if (drawImage == null || drawImage.Stream == null)
                return;

            RectangleF rect = new RectangleF(area.Left, area.Top, area.Width, area.Height);

            using (ImageEx ddImage = canvas.CreateImage(drawImage))
            {
                if (ddImage == null) return;

                var imageSize = ddImage.Size;

                FillBackground(canvas, repeatOption, imageSize, rect, (x, y) =>
                {
                    canvas.DrawImage(ddImage, x, y, imageSize.Width, imageSize.Height, 100);
                });
            }
        }

        /// <summary>
        /// Tiles the image row by row from the top-left corner. Tiles that fit are drawn directly.
        /// A tile that crosses the right or bottom edge is drawn under a temporary clip cut to the
        /// remaining space. With width 250 and image 100, the third tile at x 200 is clipped to
        /// width 50.
        /// </summary>
        private static void FillBackground(IDrawingCanvas canvas, BackgroundRepeatOption repeatOption, SizeF imageSize,
            RectangleF rect, Action<float, float> drawImage)
        {
            float imageHeight = imageSize.Height;
            float imageWidth = imageSize.Width;

            int rows = GetNumberOfRows(repeatOption, rect.Height, imageHeight);
            int cols = GetNumberOfColumns(repeatOption, rect.Width, imageWidth);

            for (int j = 0; j < rows; j++)
            {
                for (int k = 0; k < cols; k++)
                {
                    float x = rect.Left + k * imageWidth;
                    float y = rect.Top + j * imageHeight;

                    float undrawnWidth = (rect.Width + rect.Left) - (x + imageWidth);
                    float undrawnHeight = (rect.Height + rect.Top) - (y + imageHeight);

                    if (undrawnWidth >= 0 && undrawnHeight >= 0)
                    {
                        drawImage(x, y);
                    }
                    else
                    {
                        var imageDrawnWidth = undrawnWidth >= 0 ? imageWidth : imageWidth + undrawnWidth;
                        var imageDrawnHeight = undrawnHeight >= 0 ? imageHeight : imageHeight + undrawnHeight;

                        canvas.PushState();
                        canvas.IntersectClip(new RectangleF(x, y, imageDrawnWidth, imageDrawnHeight));
                        drawImage(x, y);
                        canvas.PopState();
                    }
                }
            }
        }

        /// <summary>
        /// Repeat and RepeatX round the column count up: 250/100 gives 2 and then 3, while 200/100
        /// stays 2. Other options give a single column.
        /// </summary>
        public static int GetNumberOfColumns(BackgroundRepeatOption repeatOption, float areaWidth, float imageWidth)
        {
            int cols;
            if (repeatOption == BackgroundRepeatOption.Repeat || repeatOption == BackgroundRepeatOption.RepeatX)
            {
                cols = (int)(areaWidth / imageWidth);
                if (cols * imageWidth < areaWidth) cols++;
            }
            else
                cols = 1;
            return cols;
        }

        /// <summary>
        /// Same ceiling rule vertically, applied for Repeat and RepeatY; other options give one
        /// row.
        /// </summary>
        public static int GetNumberOfRows(BackgroundRepeatOption repeatOption, float areaHeight, float imageHeight)
        {
            int rows;
            if (repeatOption == BackgroundRepeatOption.Repeat || repeatOption == BackgroundRepeatOption.RepeatY)
            {
                rows = (int)(areaHeight / imageHeight);
                if (rows * imageHeight < areaHeight) rows++;
            }
            else
                rows = 1;
            return rows;
        }

        /// <summary>
        /// Draws a line with default line caps as <see cref="LineCap.Square"/>.
        /// </summary>
        /// <param name="canvas">The canvas on which the line will be drawn.</param>
        /// <param name="width">The width of the line.</param>
        /// <param name="color">The color of the pen setting which line will be drawn.</param>
        /// <param name="styleEx">The style of the pen setting which line will be drawn.</param>
        /// <param name="alignment">Line alignment: Position the width of a pen relative to an idealized line.</param>
        /// <param name="from">The starting position of line.</param>
        /// <param name="to">The end position of line.</param>
        public static void DrawLine(IDrawingCanvas canvas, float width, Color color, PenStyleEx styleEx,
            PenAlignment alignment, PointF from, PointF to)
        {
            DrawLine(canvas, width, color, styleEx, from, to, alignment, LineCap.Square, LineCap.Square);
        }

        /// <summary>
        /// Draws a line.
        /// </summary>
        /// <param name="canvas">The canvas on which the line will be drawn.</param>
        /// <param name="width">The width of the line.</param>
        /// <param name="color">The color of the pen setting which line will be drawn.</param>
        /// <param name="styleEx">The style of the pen setting which line will be drawn.</param>
        /// <param name="from">The starting position of line.</param>
        /// <param name="to">The end position of line.</param>
        /// <param name="alignment">Line alignment: Position the width of a pen relative to an idealized line.</param>
        /// <param name="startCap">The starting cap style of line.</param>
        /// <param name="endCap">The end cap style of line.</param>
        public static void DrawLine(IDrawingCanvas canvas, float width, Color color, PenStyleEx styleEx,
            PointF from, PointF to, PenAlignment alignment, LineCap startCap, LineCap endCap)
        {
            // A fresh pen is created for each call and disposed by the using block.
            using (var pen = canvas.CreatePen(color, width))
            {
                pen.DashStyle = styleEx;
                pen.Alignment = alignment;
                pen.StartCap = startCap;
                pen.EndCap = endCap;
                canvas.DrawLine(pen, from, to);
            }
        }

        /// <summary>
        /// A null area throws. A non-text item, missing text range, null style or zero height
        /// returns silently. Drawing happens between PushState and a PopState in finally, so clips
        /// and transforms set here never outlive the call, even on exceptions.
        /// </summary>
        internal static void RenderTextItem(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider,
            IBookmarkService bookmarkService, ILayoutArea textArea, float extraLeft, float extraTop, float extraRight, float extraBottom, 
            IPatchCollector contextPatchCollector = null, bool withInteractivity = true, bool withInteractiveParameters = true)
        {
            if (textArea == null)
            {
                throw new ArgumentNullException(nameof(textArea));
            }

            var reportItem = textArea.ReportItem as ITextItem;

            if (reportItem == null) return;

            var textRange = textArea.ContentRange as ITextContentRange;

            if (textRange == null)
            {
                return;
            }

            var style = reportItem.Style;

            if (style == null) return;

            if (textArea.Height == 0)
                return;

            // Left and right padding apply only on the first and last horizontal fragments; top
            // padding applies on every fragment. The content width starts from the text range's
            // width, not the area's, minus horizontal margins, borders and checkbox extras.
            float paddingLeft = textArea.IsFirstHorizontally ? style.PaddingLeft.ToTwips() : 0f;
            float paddingRight = textArea.IsLastHorizontally ? style.PaddingRight.ToTwips() : 0f;
            float paddingTop = style.PaddingTop.ToTwips();

            // dependent on paddings - so store top-left coordinate of content
            // Remove top and left paddings here.
            var contentBounds = new RectangleF(textArea.Left + paddingLeft + extraLeft, textArea.Top + paddingTop + extraTop,
                                               // Remove border and padding with.
                                               textRange.Width - Core.Rendering.Internal.StyleExtensions.HorzMarginsAndBorders(style) - extraLeft - extraRight,
                                               // Remove bottoma dn top border and padding.
                                               textArea.Height - Core.Rendering.Internal.StyleExtensions.VertMarginsAndBorders(style) - extraTop - extraBottom);

            // A range of zero width is still drawn. Drawing is skipped only when a positive range
            // width collapses to nothing, or when no height is left.
            if ((textRange.Width > 0 && contentBounds.Width <= 0) || contentBounds.Height <= 0)
                return;

            FontInfo fontInfo = null;
            BrushEx foreBrush = null;

            canvas.PushState();

            try
            {
                fontInfo = Core.Rendering.Internal.StyleExtensions.GetDrawingFont(style);

                // Vertical growth needs a growable text box that was not split inside a section,
                // and no checkbox space on the left or right.
                bool canGrow = AllowVerticalGrowth(reportItem, textArea);
                bool allowVerticalGrowth = canGrow && extraLeft == 0f && extraRight == 0f;

                StringFormatEx sf = StringFormatEx.GetGenericTypographic;
                // The range's horizontal offset is negated, so a positive offset moves the text
                // left.
                float horizontalOffset = -textRange.HorizontalOffset;

                float angle = (reportItem as ITextBox).GetAngle();

                // Scrolled, overwide or rotated text gets a clip. The clip's width is the area
                // width minus the fragment's left and right padding, and character trimming is
                // turned on.
                bool clipped = horizontalOffset != 0 || textRange.Width > textArea.Width || angle != 0;

                RectangleF clip = contentBounds;
                if (clipped)
                {
                    sf.NoClip = false;
                    sf.Trimming = StringTrimmingEx.Character;
                    clip.Width = textArea.Width - (paddingLeft + paddingRight);
                    canvas.IntersectClip(clip);
                }

                // Action hotspots cover contentBounds and are emitted only for action-aware
                // canvases on areas with a page. ApplyParameters actions are dropped when
                // withInteractiveParameters is false.
                if (withInteractivity)
                {
                    IActionRenderer actionRenderer = canvas as IActionRenderer;
                    if (actionRenderer != null && textArea.Page != null)
                    {
                        IAction action = textArea.GetAction();
                        if (!action.IsActionEmpty()
                            && !(action.ActionType == ActionType.ApplyParameters &&
                                 !withInteractiveParameters))
                        {
                            actionRenderer.RenderAction(action, contentBounds, textArea.Page.PageNumber);
                        }
                    }
                }

                // The translation is prepended so it acts in local coordinates. The clip is
                // re-intersected shifted by the opposite amount. With an offset of -200, text
                // moves 200 left while the clip's position on the page is unchanged.
                if (horizontalOffset != 0)
                {
                    canvas.Transform = MatrixEx.Translate(canvas.Transform, horizontalOffset, 0,
                        MatrixOrderEx.Prepend);

                    if (clipped)
                    {
                        canvas.IntersectClip(new RectangleF(clip.Left - horizontalOffset, clip.Top,
                            clip.Width, clip.Height));
                    }
                }

                // The brush colour comes from the area's style, not from reportItem.Style, with
                // black as the fallback.
                foreBrush = canvas.CreateSolidBrush(GetForegroundColor(textArea.GetStyle()));

                (var text, var transform, sf, var measureRect) =
                    GetDrawStringSettings(textRange, sf,
                    allowVerticalGrowth, contentBounds, angle, bookmarkService, metricsProvider);

                var textBox = reportItem as ITextBox;
                // Text boxes with delayed content or a document map path are drawn as a patchable
                // string when the canvas and collector support it. A clone of the brush is handed
                // over because foreBrush is disposed in finally. The patch recomputes the settings
                // later through CreatePatch.
                if (textBox != null
                    && canvas is IPatchableCanvas pc
                    && contextPatchCollector != null
                    && (textBox.Characteristics & (Characteristics.HasDelayedContent | Characteristics.HasDocumentMapPath)) != 0
                )
                {
                    var id = contextPatchCollector.NewId();
                    pc.DrawPatchableString(id, text, fontInfo, (BrushEx)foreBrush.Clone(), contentBounds, sf);
                    // Ranges that are LayoutAreaBase instances are copied into a new
                    // TextContentRange with the same offset, positions, single-line flag and
                    // scale. Other ranges are used as they are.
                    ITextContentRange delayedRange = textRange is Core.Rendering.Internal.LayoutAreaBase
                        ? new Core.Rendering.Internal.TextContentRange(textRange, textRange.HorizontalOffset, textRange.StartPosition,
                            textRange.EndPosition, textRange.IsSingleLine, textRange.ScaleX)
                        : textRange;
                    contextPatchCollector.AddStringPatch(id, CreatePatch(metricsProvider, delayedRange, sf, allowVerticalGrowth, contentBounds, angle));
                }
                else if (!String.IsNullOrEmpty(text))
                {
                    // With System.Numerics row vectors, transform * canvas.Transform applies the
                    // text's own rotation or scale first and then the existing canvas transform.
                    canvas.Transform = transform * canvas.Transform;
                    canvas.DrawString(text, fontInfo, foreBrush, measureRect, sf);
                }
            }
            finally
            {
                if (foreBrush != null)
                    foreBrush.Dispose();
                canvas.PopState();
            }
        }

        /// <summary>
        /// Returns a closure over the range, format, bounds and angle. When the patch context is
        /// provided it re-runs GetDrawStringSettings with the context's bookmark service, so TOC
        /// page numbers resolve at that point. The same StringFormatEx instance is mutated again on
        /// each call.
        /// </summary>
        private static Func<PatchContext, Drawing.Serialization.StringPatch> CreatePatch(
                                ITextMetricsProvider metricsProvider,
                                ITextContentRange delayedRange,
                                StringFormatEx stringFormat,
                                bool allowVerticalGrowth,
                                RectangleF bounds,
                                float textBoxAngle)
            => ctx =>
            {
                (var text, var transform, var format, var measureRect) = GetDrawStringSettings(delayedRange, stringFormat, allowVerticalGrowth, bounds, textBoxAngle, ctx.BookmarkService, metricsProvider);
                return new Drawing.Serialization.StringPatch(text, format, transform, measureRect);
            };
        /// <summary>
        /// Fills in the caller's StringFormatEx and returns that same instance. It applies
        /// alignment, spacing, wrap, shrink and tab stops, converts digits, fills the TOC page
        /// number, and computes either a rotation transform with a measured rectangle or a
        /// horizontal scale. The range's owner must be a text item.
        /// </summary>
        private static (string text, Numerics.Matrix3x2 transform, StringFormatEx sf, RectangleF measureRect) GetDrawStringSettings(ITextContentRange range,
            StringFormatEx stringFormat,
            bool allowVerticalGrowth,
            RectangleF bounds,
            float textBoxAngle,
            IBookmarkService bookmarkService,
            ITextMetricsProvider metricsProvider)
        {
            var textItem = range.Owner as ITextItem;
            var style = textItem!.Style;

            StringAlignmentEx horzAlign;
            StringLineAlignmentEx vertAlign;
            TextJustify textJustify;
            CalculateAlignments(textItem, style, out horzAlign, out vertAlign, out textJustify);

            ApplyStringFormat(stringFormat, textItem, style, horzAlign, vertAlign, allowVerticalGrowth);
            stringFormat.LineSpacing = style.LineSpacing.ToTwips();
            stringFormat.CharacterSpacing = style.CharacterSpacing.ToTwips();
            stringFormat.TextJustify = textJustify;
            // This wrap mode replaces the one ApplyStringFormat just set through GetWrapMode.
            stringFormat.WrapMode = Converters.WrapModeFromString(style.WrapMode);

            var tb = textItem as ITextBox;

            if (tb != null)
            {
                stringFormat.ShrinkToFit = tb.Style.ShrinkToFit;
                stringFormat.TabStops = tb.TabStops;
            }

            var text = range.Text;

            var textLayoutService = textItem.GetService(typeof(ITextLayoutService)) as ITextLayoutService;

            // When the text layout service reports digit substitution for the style, digits are
            // switched to the native digits of the returned language.
            if (textLayoutService != null && textLayoutService.GetDigitSubstitution(style, out var digitsLang, out var digitsMethod))
            {
                text = Core.Rendering.Tools.StringExtensions.SwitchToNativeDigits(text, digitsLang);
            }

            ITocItem tocItem = tb as ITocItem;
            bool processTocItem = tocItem != null && tocItem.TocLevel.Style.DisplayPageNumber;

            var transform = Numerics.Matrix3x2.Identity;
            var measureRect = bounds;

            if (!string.IsNullOrEmpty(text))
            {
                if (processTocItem && bookmarkService != null)
                {
                    var pageNumber = bookmarkService.ResolvePageNumber(tocItem.Action.BookmarkLink);

                    // The placeholder is replaced only if the page resolves and the text ends with
                    // it. "Chapter 1 ???" with page 7 becomes "Chapter 1 7".
                    if (pageNumber != null && text.EndsWith(TocPageNumberHolder))
                    {
                        var captionTextPart = text.Substring(0, text.Length - 3);
                        text = captionTextPart + pageNumber;
                    }
                }

                // Vertical angles measure with width and height swapped. The transform uses the
                // negated angle, and the measure rectangle keeps its location but takes the
                // measured text size.
                if (textBoxAngle != 0)
                {
                    var measureSize = textBoxAngle.IsVerticalAngled()
                        ? new SizeF(bounds.Height, bounds.Width)
                        : new SizeF(bounds.Width, bounds.Height);
                    var textSize = MeasureText(metricsProvider, textItem, text, measureSize, allowVerticalGrowth);

                    transform = GetTransformForAngledText(
                        -textBoxAngle, horzAlign, vertAlign, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), textSize);

                    measureRect.Width = textSize.Width;
                    measureRect.Height = textSize.Height;
                }
                else if (Math.Abs(range.ScaleX - 1f) > float.Epsilon)
                {
                    // The rectangle is pre-divided by the scale so that scaling maps it back onto
                    // bounds. With ScaleX 0.8, left 1000 and width 800, the rectangle becomes x
                    // 1250 and width 1000, which after scaling is x 1000 and width 800.
                    transform = Numerics.Matrix3x2.CreateScale(range.ScaleX, 1f);

                    measureRect.Width = bounds.Width / range.ScaleX;
                    measureRect.Offset(bounds.Left / range.ScaleX - bounds.Left, 0f);
                }
            }

            return (text, transform, stringFormat, measureRect);
        }

        /// <summary>
        /// Measures the range's text when the area has one, otherwise the item's ContentValue. A
        /// null area gives an empty size.
        /// </summary>
        internal static SizeF MeasureText(ITextMetricsProvider metricsProvider, ILayoutArea area, SizeF boundSize, bool allowVerticalGrowth)
        {
            if (area == null)
                return SizeF.Empty;
            var textItem = area.ReportItem as ITextItem;
            string content;
            var range = area.ContentRange as ITextContentRange;
            if (range != null)
            {
                content = range.Text;
            }
            else
            {
                content = textItem!.ContentValue;
            }
            return MeasureText(metricsProvider, textItem, content, boundSize, allowVerticalGrowth);
        }

        /// <summary>
        /// Uses a fresh StringFormatEx with the item's alignments, growth and justify settings, but
        /// without the line or character spacing that GetDrawStringSettings adds. A null item gives
        /// an empty size.
        /// </summary>
        internal static SizeF MeasureText(ITextMetricsProvider metricsProvider, ITextItem textItem, string content,
                                         SizeF boundSize, bool allowVerticalGrowth)
        {
            if (textItem == null)
                return SizeF.Empty;
            var textLayoutService = textItem.GetService(typeof(ITextLayoutService)) as ITextLayoutService;
            var fontInfo = GetFontInfo(textItem.Style);
            StringAlignmentEx horzAlign;
            StringLineAlignmentEx vertAlign;
            TextJustify textJustify;
            CalculateAlignments(textItem, textItem.Style, out horzAlign, out vertAlign, out textJustify);
            var format = new StringFormatEx();
            ApplyStringFormat(format, textItem, textItem.Style, horzAlign, vertAlign, allowVerticalGrowth);
            format.TextJustify = textJustify;
            return MeasureText(metricsProvider, fontInfo, format, content, boundSize, textLayoutService?.CurrentCulture);
        }

        /// <summary>
        /// Justified text with more than one character reports the full available width when it
        /// distributes all lines or fills a line count other than one. A single filled line keeps
        /// its measured width.
        /// </summary>
        internal static SizeF MeasureText(ITextMetricsProvider metricsProvider, FontInfo fontInfo, StringFormatEx format, string content,
                                         SizeF boundSize, CultureInfo currentCulture)
        {
            float width = boundSize.Width;
            float height = boundSize.Height;
            TextMetrics metrics = metricsProvider.MeasureString(fontInfo, content, (IStyle)null, format, width, height, currentCulture);
            width = metrics.Width;
            height = metrics.Height;
            if (format.Alignment == StringAlignmentEx.Justify)
            {
                if (content.Length > 1 && (format.TextJustify == TextJustify.DistributeAllLines || metrics.LinesFilled != 1))
                {
                    width = boundSize.Width;
                }
            }
            return new SizeF(width, height);
        }

        /// <summary>
        /// Extended styles supply their own FontInfo. Otherwise one is built from family, size in
        /// points, style, weight and decoration.
        /// </summary>
        private static FontInfo GetFontInfo(IStyle style)
        {
            var styleExtended = style as IStyleExtended;
            if (styleExtended == null)
            {
                return new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight,
                                    style.TextDecoration);
            }
            return styleExtended.FontInfo;
        }

        internal static PointF GetSortingImageLocation(ITextMetricsProvider metricsProvider,
            ILayoutArea textBoxArea)
        {
            return GetSortingImageLocation(metricsProvider, textBoxArea, true, SortingImageWidth);
        }

        /// <summary>
        /// Measures the text, then places the image after it according to alignment and clamps it
        /// so it ends at the right padding. With left 0, width 2000, paddings 50 and text 600: Near
        /// gives 650, Center gives (2000 - 740) / 2 + 50 + 600 = 1280, and Far's 1910 is clamped to
        /// 1710. Any other alignment starts at 0 before the clamp.
        /// </summary>
        internal static PointF GetSortingImageLocation(ITextMetricsProvider metricsProvider,
            ILayoutArea textBoxArea, bool reserveSpace, float imageWidth)
        {
            // Now all supporting reportItems are TextBoxes.
            ITextBox reportItem = textBoxArea.ReportItem as ITextBox;
            IStyle style = reportItem!.Style;

            float imageTextWidth = SortingImageTextSpacing + imageWidth;

            float boundHorzAvailable = textBoxArea.Width - (style.PaddingLeft.ToTwips() +
                                                                     style.PaddingRight.ToTwips());
            // With reserveSpace, the image width plus spacing is added to the width available for
            // measuring the text.
            if (reserveSpace)
                boundHorzAvailable += imageTextWidth;

            float boundVertAvailable = textBoxArea.Height - (style.PaddingTop.ToTwips() +
                                                                      style.PaddingBottom.ToTwips());
            SizeF textSize = MeasureText(metricsProvider, textBoxArea, new SizeF(boundHorzAvailable, boundVertAvailable),
                                         false);
            float textWidth = textSize.Width;

            StringAlignmentEx horzAlignment = Core.Rendering.Internal.StyleExtensions.GetHorizontalAlignment(style, reportItem.Value);

            float imLeft = 0;
            float imTop = textBoxArea.Top + style.PaddingTop.ToTwips();
            float left = style.PaddingLeft.ToTwips();
            float right = style.PaddingRight.ToTwips();
            switch (horzAlignment)
            {
                case StringAlignmentEx.Center:
                    // left text shift
                    float freehorz = (textBoxArea.Width - (left + right + textWidth +
                                                            SortingImageTextSpacing)) / 2;

                    imLeft = textBoxArea.Left + left + freehorz + textWidth;
                    break;
                case StringAlignmentEx.Far:
                    imLeft = textBoxArea.Left + textBoxArea.Width -
                             right - SortingImageTextSpacing;
                    break;
                case StringAlignmentEx.Near: //for non justify
                    imLeft = textBoxArea.Left + left + textWidth;
                    break;
            }

            // Check if text will go out of area bound.
            float maxImLeft = textBoxArea.Left + textBoxArea.Width -
                              right - imageWidth;
            imLeft = Math.Min(imLeft, maxImLeft);

            return new PointF(imLeft, imTop);
        }

        /// <summary>
        /// Space for the check glyph is 180 + 36 twips plus the border on that side, so 236 with a
        /// 20-twip border. Left/Right alignments set the horizontal extra and Top/Bottom the
        /// vertical one. Centre alignments leave that axis at zero, and non-checkbox items get all
        /// zeros.
        /// </summary>
        internal static void GetCheckBoxExtraPaddings(ILayoutArea area, out float extraLeft, out float extraTop, out float extraRight, out float extraBottom)
        {
            extraLeft = extraTop = extraRight = extraBottom = 0f;
            ICheckBox checkBox = area.ReportItem as ICheckBox;
            if (checkBox == null)
                return;
            IStyle style = area.GetStyle();
            CheckAlignment checkAlignment = checkBox.CheckAlignment;
            switch (checkAlignment)
            {
                case CheckAlignment.TopLeft:
                case CheckAlignment.CenterLeft:
                case CheckAlignment.BottomLeft:
                    extraLeft = (CheckSizeTwips + CheckSpacingTwips + Core.Rendering.Internal.StyleExtensions.GetActualBorderWidth(style, BorderType.Left));
                    break;
                case CheckAlignment.TopRight:
                case CheckAlignment.CenterRight:
                case CheckAlignment.BottomRight:
                    extraRight = (CheckSizeTwips + CheckSpacingTwips + Core.Rendering.Internal.StyleExtensions.GetActualBorderWidth(style, BorderType.Right));
                    break;
            }
            switch (checkAlignment)
            {
                case CheckAlignment.BottomCenter:
                case CheckAlignment.BottomLeft:
                case CheckAlignment.BottomRight:
                    extraBottom = (CheckSizeTwips + CheckSpacingTwips + Core.Rendering.Internal.StyleExtensions.GetActualBorderWidth(style, BorderType.Bottom));
                    break;
                case CheckAlignment.TopCenter:
                case CheckAlignment.TopLeft:
                case CheckAlignment.TopRight:
                    extraTop = (CheckSizeTwips + CheckSpacingTwips + Core.Rendering.Internal.StyleExtensions.GetActualBorderWidth(style, BorderType.Top));
                    break;
            }
        }

        internal const float CheckSizeTwips = 180f;
        private const float CheckSpacingTwips = 36f;

        /// <summary>
        /// Draws two parallel lines as if they were one with the specified width, 'style' and 'color'.
        /// The width is penWidth/3. The distance between the lines is 2/3*penWidth.
        /// The with first step is added to the 'from' and 'to' coordinates that the total width of the lines
        /// is equal to the given penWidth.
        /// </summary>
        /// <param name="canvas">Canvas where draw</param>
        /// <param name="width">Total width of 2 lines</param>
        /// <param name="color">Line color</param>
        /// <param name="from">Start point of lines</param>
        /// <param name="to">End point of lines</param>
        public static void DrawDoubleLine(this IDrawingCanvas canvas, float width, Color color, PointF from, PointF to)
        {
            // Two strokes of width w/3 whose centres sit w/3 either side of the line,
            // perpendicular to it. For (0,0)-(300,400) with w = 30, the offset is 10, the length
            // 500 and the shifts (8, -6) and (-8, 6). A zero-length line draws nothing.
            float offset = width / 3;
            using (var pen = canvas.CreatePen(color, offset))
            {
                pen.DashStyle = PenStyleEx.Solid;
                float diffX = to.X - from.X;
                float diffY = to.Y - from.Y;
                float shiftX = 0;
                float shiftY = 0;

                if (diffX == 0)
                {
                    if (diffY == 0)
                    {
                        return;
                    }
                    shiftX = offset;
                }
                else if (diffY == 0)
                {
                    shiftY = offset;
                }
                else
                {
                    float lineLength = (float)Math.Sqrt(diffX * diffX + diffY * diffY);
                    shiftX = offset * diffY / lineLength;
                    shiftY = offset * diffX / lineLength;
                }
                // draw
                canvas.DrawLine(pen, new PointF(from.X + shiftX, from.Y - shiftY), new PointF(to.X + shiftX, to.Y - shiftY));
                canvas.DrawLine(pen, new PointF(from.X - shiftX, from.Y + shiftY), new PointF(to.X - shiftX, to.Y + shiftY));
            }
        }

        /// <summary>
        /// Text justify always comes from the style. Non-checkbox items take horizontal and
        /// vertical alignment from the style. Checkboxes derive both from the column and row of
        /// CheckAlignment, with anything unmatched mapping to Near horizontally and Center
        /// vertically.
        /// </summary>
        private static void CalculateAlignments(ITextItem textItem, IStyle styleEvaluator, out StringAlignmentEx horzAlign, out StringLineAlignmentEx vertAlign, out TextJustify textJustify)
        {
            textJustify = Converters.TextJustifyFromString(styleEvaluator.TextJustify);
            if (!(textItem is ICheckBox checkBox))
            {
                horzAlign = Core.Rendering.Internal.StyleExtensions.GetHorizontalAlignment(styleEvaluator, textItem.Value);
                vertAlign = Core.Rendering.Internal.StyleExtensions.GetVerticalAlignment(styleEvaluator);
                return;
            }
            CheckAlignment alignment = checkBox.CheckAlignment;
            switch (alignment)
            {
                case CheckAlignment.TopCenter:
                case CheckAlignment.CenterCenter:
                case CheckAlignment.BottomCenter:
                    horzAlign = StringAlignmentEx.Center;
                    break;
                case CheckAlignment.TopRight:
                case CheckAlignment.CenterRight:
                case CheckAlignment.BottomRight:
                    horzAlign = StringAlignmentEx.Far;
                    break;
                default:
                    horzAlign = StringAlignmentEx.Near;
                    break;
            }
            switch (alignment)
            {
                case CheckAlignment.TopLeft:
                case CheckAlignment.TopCenter:
                case CheckAlignment.TopRight:
                    vertAlign = StringLineAlignmentEx.Near;
                    break;
                case CheckAlignment.BottomLeft:
                case CheckAlignment.BottomCenter:
                case CheckAlignment.BottomRight:
                    vertAlign = StringLineAlignmentEx.Far;
                    break;
                default:
                    vertAlign = StringLineAlignmentEx.Center;
                    break;
            }
        }

        /// <summary>
        /// Clamps the text size to the item bounds (swapped for vertical angles) and takes the
        /// rotated bounding box. It aligns that box inside the bounds: Far with width 1000 and box
        /// 400 gives alignX 600, Center gives 300. The matrix moves the bounds origin to (0,0),
        /// rotates, then translates back, minus the rotated box's location plus the alignment.
        /// </summary>
        internal static Numerics.Matrix3x2 GetTransformForAngledText(float textAngle, StringAlignmentEx horizontalAlignment, StringLineAlignmentEx verticalAlignment, RectangleF reportItemBounds, SizeF textBounds, bool forceSwapWidthHeight = false)
        {
            float width;
            float height;
            if (textAngle.IsVerticalAngled() || forceSwapWidthHeight)
            {
                width = Math.Min(textBounds.Width, reportItemBounds.Height);
                height = Math.Min(textBounds.Height, reportItemBounds.Width);
            }
            else
            {
                width = Math.Min(textBounds.Width, reportItemBounds.Width);
                height = Math.Min(textBounds.Height, reportItemBounds.Height);
            }

            RectangleF rotatedRect = Core.Rendering.Internal.TextContentRangeExtensions.RotatedBounds(width, height, textAngle);

            var rotationCenter = rotatedRect.Location;

            float alignX = horizontalAlignment == StringAlignmentEx.Far ? reportItemBounds.Width - rotatedRect.Width :
                horizontalAlignment == StringAlignmentEx.Center ? (reportItemBounds.Width - rotatedRect.Width) / 2 :
                0;
            float alignY = verticalAlignment == StringLineAlignmentEx.Far ? reportItemBounds.Height - rotatedRect.Height :
                verticalAlignment == StringLineAlignmentEx.Center ? (reportItemBounds.Height - rotatedRect.Height) / 2 : 0;

            var boundsLocation = reportItemBounds.Location;


            // Translate to (0,0) at first
            return MatrixEx.Translate(
                MatrixEx.RotateDeg(Numerics.Matrix3x2.CreateTranslation(-boundsLocation.X, -boundsLocation.Y),
                    textAngle, MatrixOrderEx.Append),
                // calculate the translation
                // Move it back from (0,0)
                boundsLocation.X - rotationCenter.X + alignX,
                boundsLocation.Y - rotationCenter.Y + alignY,
                MatrixOrderEx.Append);
        }

        /// <summary>
        /// Walks up the parents. At the first section ancestor, the area counts as clipped when it
        /// is not both first and last vertically. With no section ancestor it is never considered
        /// clipped.
        /// </summary>
        private static bool WasClipped(ILayoutArea textArea)
        {
            var parent = textArea.Parent;
            while (parent != null)
            {
                if (parent is ILayoutSection)
                {
                    return !textArea.IsFirstVertically || !textArea.IsLastVertically;
                }

                parent = parent.Parent;
            }

            return false;
        }

        /// <summary>
        /// Only growable text boxes that were not vertically split inside a section may grow.
        /// </summary>
        private static bool AllowVerticalGrowth(ITextItem textItem, ILayoutArea textArea)
        {
            if (textItem is ITextBox)
            {
                if (((ITextBox)textItem).CanGrow)
                {
                    return !WasClipped(textArea);
                }
            }

            return false;
        }

        /// <summary>
        /// Growth enables LineLimit and picks word or character trimming from the WrapMode the
        /// format already holds on entry, before this method assigns WrapMode. Without growth,
        /// clipping is on and trimming is by character. Line alignment is set only for unrotated
        /// text.
        /// </summary>
        private static void ApplyStringFormat(
            StringFormatEx stringFormat,
            ITextItem textItem,
            IStyle styleEvaluator,
            StringAlignmentEx horizontal,
            StringLineAlignmentEx vertical,
            bool allowVerticalGrowth)
        {
            if (allowVerticalGrowth)
            {
                stringFormat.LineLimit = true;
                stringFormat.Trimming = (StringTrimmingEx)
                    (stringFormat.WrapMode == WrapMode.WordWrap
                        ? StringTrimmingEx.Word
                        : StringTrimmingEx.Character);
            }
            else
            {
                stringFormat.LineLimit = false;
                stringFormat.NoClip = false;
                stringFormat.Trimming = StringTrimmingEx.Character;
            }
            stringFormat.IsVertical = Core.Rendering.Internal.StyleExtensions.IsVertical(styleEvaluator);
            stringFormat.IsRightToLeft = Core.Rendering.Internal.StyleExtensions.IsRightToLeft(styleEvaluator);
            if ((textItem as ITextBox).GetAngle() == 0)
            {
                stringFormat.LineAlignment = vertical;
            }
            stringFormat.Alignment = horizontal;
            stringFormat.WrapMode = GetWrapMode(styleEvaluator.WrapMode);
            var exStyle = styleEvaluator as IUprightTextStyle;
            if (exStyle != null)
            {
                stringFormat.UprightInVerticalText = GetUprightTextMode(exStyle.UprightInVerticalText);
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive names match. Null, empty or unknown values give NoWrap.
        /// </summary>
        private static WrapMode GetWrapMode(string wrapMode)
        {
            if (!string.IsNullOrEmpty(wrapMode))
            {
                switch (wrapMode)
                {
                    case "NoWrap":
                        return WrapMode.NoWrap;
                    case "WordWrap":
                        return WrapMode.WordWrap;
                    case "CharWrap":
                        return WrapMode.CharWrap;
                }
            }
            return WrapMode.NoWrap;
        }

        /// <summary>
        /// Exact, case-sensitive matching; anything else, including null or empty, gives None.
        /// </summary>
        private static UprightTextMode GetUprightTextMode(string uprightTextMode)
        {
            if (!string.IsNullOrEmpty(uprightTextMode))
            {
                switch (uprightTextMode)
                {
                    case "None":
                        return UprightTextMode.None;
                    case "Digits":
                        return UprightTextMode.Digits;
                    case "DigitsAndLatinLetters":
                        return UprightTextMode.DigitsAndLatinLetters;
                }
            }
            return UprightTextMode.None;
        }

        /// <summary>
        /// Holds either a path or a rectangle and is built only through the implicit conversions. A
        /// path-based clip leaves Rect at its default value, and IntersectClip checks Path first.
        /// </summary>
        public class Clip
        {
            private Clip(PathEx path)
            {
                Path = path;
            }

            private Clip(RectangleF rect)
            {
                Rect = rect;
            }

            public RectangleF Rect { get; }

            public PathEx Path { get; }

            public static implicit operator Clip(RectangleF rect)
            {
                return new Clip(rect);
            }

            public static implicit operator Clip(PathEx path)
            {
                return new Clip(path);
            }
        }
    }
    #endregion
}

/*
 * Draws a report item's four border sides in the designer and supplies the clipping, focus, colour
 * and font helpers that painting code relies on. RenderBorder handles one side at a time: it reads
 * width, style and colour from the designer's BorderStyles, places the line on the control bounds,
 * clips thick borders to a mitred trapezoid, and passes the line and its two half-corner arcs to
 * DrawBorderSide. CreateBorderPen and CalculatePenColors supply the pen and the one or two shades
 * for each pass. Corner sizes come from per-corner rounding expressions that are evaluated and
 * clamped to the control's size. The parent-clip methods walk up the designer chain until they
 * find a bound host or a clip path, and the remaining helpers parse colours and expressions and
 * build a FontInfo from a designer's computed style.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.Enterprise.Data.Expressions;
using System.Drawing.Drawing2D;
using System.Globalization;
using BorderStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{    
    /// <summary>
    /// All common utility functions.
    /// </summary>
    internal static partial class ReportDesignHelpers
    {
        #region Border Rendering

        /// <summary>
        /// Gets border corner rounding to radius.
        /// </summary>
        /// <param name="corner"></param>
        /// <param name="radius"></param>
        /// <param name="designer"></param>
        /// <returns></returns>
        private static Length GetCornerRounding(Corner corner, float radius, ReportComponentDesigner designer)
        {
            // The designer must implement IRoundingRadiusHolder, or this cast throws
            // InvalidCastException; GetRadiusesForBorder checks this before calling.
            var holder = (IRoundingRadiusHolder)designer;
            ExpressionInfo expStr;
            switch (corner)
            {
                case Corner.TopLeft:
                    expStr = holder.RoundingRadius.TopLeft;
                    break;
                case Corner.TopRight:
                    expStr = holder.RoundingRadius.TopRight;
                    break;
                case Corner.BottomRight:
                    expStr = holder.RoundingRadius.BottomRight;
                    break;
                case Corner.BottomLeft:
                    expStr = holder.RoundingRadius.BottomLeft;
                    break;
                default:
                    // Any other corner value has no rounding, so an empty length is returned
                    // without evaluating anything.
                    return Length.Empty;
            }

            // An unset or empty-string corner expression falls back to the shared Default radius,
            // so a single value rounds every corner that has no override.
            if (IsEmptyExpression(expStr))
                expStr = holder.RoundingRadius.Default;

            var designRounding = designer.Evaluator.EvaluateAsLength(expStr);
            // An undefined result uses the caller's radius in twips instead, and the value is
            // doubled. For example, a 0.1in rounding is 144 twips and becomes 288.
            var valCorner = (designRounding.IsUndefined ? radius : designRounding.ToTwips()) * 2;
            // Negative radii are clamped to zero so that no inverted arc is produced.
            if (valCorner < 0) valCorner = 0;
            // The control glyph's display size is converted back to design units in the rounding's
            // own unit, so the clamp below compares like with like.
            var maxSize = designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(designer.ControlGlyph.Bounds.Size, designRounding.OriginalUnit);
            float maxWidth = maxSize.Width.ToTwips();
            // The doubled value is capped by the control's width and then by its height, skipping
            // any non-positive dimension. With 288 against a 200 x 400 twip control, min(200, 288)
            // = 200, and min(400, 200) keeps 200.
            if (maxWidth > 0)
            {
                valCorner = Math.Min(maxWidth,valCorner);
            }
            float maxHeight = maxSize.Height.ToTwips();
            if (maxHeight > 0)
            {
                valCorner = Math.Min(maxHeight, valCorner);
            }
            // The twip value is returned in the unit the expression was written in, which
            // preserves the author's unit for later display conversion.
            return Length.FromTwips(valCorner, designRounding.OriginalUnit);
        }

        /// <summary>
        /// Create size object for given border depending on given designer and 
        /// corresponding corners of it's component
        /// </summary>
        /// <param name="border"></param>
        /// <param name="designer"></param>
        /// <returns></returns>
        private static Size GetRadiusesForBorder(ReportComponentDesigner.Border border, ReportComponentDesigner designer)
        {
            // Designers without rounding support get an empty size, which means no corner arcs.
            if (designer is not IRoundingRadiusHolder holder) return Size.Empty;

            // The Default radius is evaluated once and passed to each GetCornerRounding call as
            // the fallback for undefined corner values.
            var defaultRoundingRadius = designer.Evaluator.EvaluateAsLength(holder.RoundingRadius.Default).ToTwips();

            // For border length is either height or width, so compare with direct sides

            Length fromCorner = null;
            Length toCorner = null;
            // Corners are taken clockwise around the item: Top runs TopLeft to TopRight, Right
            // runs TopRight to BottomRight, Bottom runs BottomRight to BottomLeft, and Left runs
            // BottomLeft to TopLeft.
            switch (border)
            {
                case ReportComponentDesigner.Border.Left:
                    fromCorner = GetCornerRounding(Corner.BottomLeft, defaultRoundingRadius, designer);
                    toCorner = GetCornerRounding(Corner.TopLeft, defaultRoundingRadius, designer);
                    break;
                case ReportComponentDesigner.Border.Top:
                    fromCorner = GetCornerRounding(Corner.TopLeft, defaultRoundingRadius, designer);
                    toCorner = GetCornerRounding(Corner.TopRight, defaultRoundingRadius, designer);
                    break;
                case ReportComponentDesigner.Border.Right:
                    fromCorner = GetCornerRounding(Corner.TopRight, defaultRoundingRadius, designer);
                    toCorner = GetCornerRounding(Corner.BottomRight, defaultRoundingRadius, designer);
                    break;
                case ReportComponentDesigner.Border.Bottom:
                    fromCorner = GetCornerRounding(Corner.BottomRight, defaultRoundingRadius, designer);
                    toCorner = GetCornerRounding(Corner.BottomLeft, defaultRoundingRadius, designer);
                    break;
            }

            // Left and Right corners are converted with the horizontal display scale and Top and
            // Bottom with the vertical one, so each corner's pixel size follows the axis the
            // converter is given.
            int fromRadius;
            switch (border)
            {
                default:
                    fromRadius = designer.ConversionService.ToDisplayHeight(fromCorner);
                    break;
                case ReportComponentDesigner.Border.Left:
                case ReportComponentDesigner.Border.Right:
                    fromRadius = designer.ConversionService.ToDisplayWidth(fromCorner);
                    break;
            }
            int toRadius = border switch
            {
                ReportComponentDesigner.Border.Left or ReportComponentDesigner.Border.Right => designer.ConversionService.ToDisplayWidth(toCorner),
                _ => designer.ConversionService.ToDisplayHeight(toCorner)
            };
            // The returned Size is a pair and not a real size: Width holds the start-corner value
            // and Height holds the end-corner value.
            return new Size(fromRadius, toRadius);
        }

        /// <summary>
        /// Paints one border side with up to three passes: a main stroke, a half-width second
        /// stroke for two-tone styles, and a 1-pixel inner line for WindowInset. alpha caps the
        /// opacity of every pass, and innerRect and displayRect bound the side's extent and its
        /// clip trapezoid.
        /// </summary>
        private static void RenderBorder(Graphics g, ReportComponentDesigner designer, Rectangle innerRect, 
            Rectangle displayRect, ReportComponentDesigner.Border border, int alpha)
        {
            int width;
            BorderStyle style;
            Point from = new Point();
            Point to = new Point();
            Point[] clipPath = null;
            Color clr;
            int fromRadius, toRadius;

            // border properties
            width = designer.BorderStyles.GetWidth(border);
            // A zero-width side draws nothing, and no pen or clip is created for it.
            if (width == 0) return;

            var vasineRect = designer.ControlGlyph.ControlBounds;
            from = new Point();
            to = new Point();
            {
                // Width is used as the start-corner rounding and Height as the end-corner
                // rounding, in display pixels.
                var rad = GetRoundingsFromDesigner(designer, border);
                fromRadius = rad.Width;
                toRadius = rad.Height;
            }
            int startAngle = 0;
            BorderSideCalculator fromPt = null;
            BorderSideCalculator toPt = null;
            // For even widths, the Bottom and Right lines are moved one pixel outward. For
            // example, width 4 gives roundStep 1, while width 3 gives 0.
            var roundStep = width % 2 == 0 ? 1 : 0;
            switch (border)
            {
				case ReportComponentDesigner.Border.Top:
                    if (width > 1)
                    {
                        // For thick borders the line spans only innerRect along the side, and
                        // clipPath is a trapezoid from the inner corners to the display corners,
                        // inset by half of each corner radius. This mitres the corners so adjacent
                        // sides do not paint over each other.
                        from = new Point(innerRect.Left, vasineRect.Top);
                        to = new Point(innerRect.Right, vasineRect.Top);
                        clipPath = new Point[] 
						{
							new Point(innerRect.Left, innerRect.Top),
							new Point(innerRect.Right, innerRect.Top),
							new Point(Math.Min(innerRect.Right - toRadius / 2, displayRect.Right), Math.Max(innerRect.Top + toRadius / 2, displayRect.Top)),
							new Point(Math.Max(innerRect.Left + fromRadius / 2, displayRect.Left), Math.Max(innerRect.Top + fromRadius / 2, displayRect.Top))
						};
                    }
                    else
                    {
                        // A 1-pixel border has no clip and spans the whole control bound along the
                        // side.
                        from = new Point(vasineRect.Left, vasineRect.Top);
                        to = new Point(vasineRect.Right, vasineRect.Top);
                    }
                    // GDI+ measures angles clockwise from the positive x-axis, so 225 on the top
                    // side draws the top-left arc from 225 to 270 and the top-right arc from 270
                    // to 315. Each side draws half of every corner's quarter circle, and two
                    // adjacent sides complete it.
                    startAngle = 225;
                    // The first calculator gives the top-left positions of the two corner arcs'
                    // bounding squares, offset from the line ends by half a radius.
                    fromPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X + fromRadius / 2, start.Y + fromRadius / 2); endE = new Point(end.X - toRadius / 2, end.Y + toRadius / 2); };
                    // The second calculator gives the straight segment's endpoints, shortened
                    // along the side by half of each corner radius so the arcs fill the remaining
                    // length.
                    toPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X + fromRadius / 2, start.Y - fromRadius / 2); endE = new Point(end.X - toRadius / 2, end.Y + toRadius / 2); };
                    break;
				case ReportComponentDesigner.Border.Left:
                    if (width > 1)
                    {
                        from = new Point(vasineRect.Left, innerRect.Top);
                        to = new Point(vasineRect.Left, innerRect.Bottom);
                        clipPath = new Point[]
						{
							new Point(innerRect.Left, innerRect.Top),
							new Point(Math.Max(innerRect.Left + toRadius / 2, displayRect.Left), Math.Max(innerRect.Top + toRadius / 2, displayRect.Top)),
							new Point(Math.Max(innerRect.Left + fromRadius / 2, displayRect.Left), Math.Min(innerRect.Bottom - fromRadius / 2, displayRect.Bottom)),
							new Point(innerRect.Left, innerRect.Bottom)
						};
                    }
                    else
                    {
                        from = new Point(vasineRect.Left, vasineRect.Top);
                        to = new Point(vasineRect.Left, vasineRect.Bottom);
                    }
                    startAngle = 135;
                    fromPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X + fromRadius / 2, start.Y + fromRadius / 2); endE = new Point(end.X + toRadius / 2, end.Y - toRadius / 2); };
                    toPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X + fromRadius / 2, start.Y - fromRadius / 2); endE = new Point(end.X + toRadius / 2, end.Y - toRadius / 2); };
                    break;
				case ReportComponentDesigner.Border.Bottom:
                    // Unlike Top and Left, the bottom edge includes roundStep, so even-width
                    // strokes centred on it line up with the opposite side.
                    var fxy = vasineRect.Bottom + roundStep;

                    if (width > 1)
                    {
                        from = new Point(innerRect.Left, fxy);
                        to = new Point(innerRect.Right, fxy);
                        clipPath = new Point[]
						{
							new Point(innerRect.Left, innerRect.Bottom),
							new Point(Math.Max(innerRect.Left + toRadius / 2, displayRect.Left), Math.Min(innerRect.Bottom - toRadius / 2, displayRect.Bottom)),
							new Point(Math.Min(innerRect.Right - fromRadius / 2, displayRect.Right), Math.Min(innerRect.Bottom - fromRadius / 2, displayRect.Bottom)),
							new Point(innerRect.Right, innerRect.Bottom)
						};
                    }
                    else
                    {
                        from = new Point(vasineRect.Left, fxy);
                        to = new Point(vasineRect.Right, fxy);
                    }
                    startAngle = 45;
                    fromPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X - fromRadius / 2, start.Y - fromRadius / 2); endE = new Point(end.X + toRadius / 2, end.Y - toRadius / 2); };
                    toPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X - fromRadius / 2, start.Y + fromRadius / 2); endE = new Point(end.X + toRadius / 2, end.Y - toRadius / 2); };
                    break;
				case ReportComponentDesigner.Border.Right:
                    var fx = vasineRect.Right + roundStep;

                    if (width > 1)
                    {
                        from = new Point(fx, innerRect.Top);
                        to = new Point(fx, innerRect.Bottom);
                        clipPath = new Point[]
						{
							new Point(innerRect.Right, innerRect.Bottom),
							new Point(Math.Min(innerRect.Right - toRadius / 2, displayRect.Right), Math.Min(innerRect.Bottom - toRadius / 2, displayRect.Bottom)),
							new Point(Math.Min(innerRect.Right - fromRadius / 2, displayRect.Right), Math.Max(innerRect.Top + fromRadius / 2, displayRect.Top)),
							new Point(innerRect.Right, innerRect.Top)
						};
                    }
                    else
                    {
                        from = new Point(fx, vasineRect.Top);
                        to = new Point(fx, vasineRect.Bottom);
                    }
                    startAngle = 315;
                    fromPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X - fromRadius / 2, start.Y - fromRadius / 2); endE = new Point(end.X - toRadius / 2, end.Y + toRadius / 2); };
                    toPt = (Point start, Point end, out Point startE, out Point endE) => { startE = new Point(start.X - fromRadius / 2, start.Y + fromRadius / 2); endE = new Point(end.X - toRadius / 2, end.Y + toRadius / 2); };
                    break;
            }
            style = designer.BorderStyles.GetStyle(border);
            clr = designer.BorderStyles.GetColor(border);

            // The pen is disposed at the end of this block and is shared by all passes, with its
            // colour and width changed before each one.
            using (var p = CreateBorderPen(style, clr, width))
            {
                // color1 drives the first pass. color2 stays Color.Empty unless the style is
                // two-tone, which is how the second pass is skipped.
                CalculatePenColors(style, border, clr, out Color color1, out Color color2);

                Region oldClip = null;
                GraphicsPath path = null;
				// The trapezoid clip is applied only above 2 pixels and is intersected with the
				// existing clip. The old clip is saved so it can be restored afterward.
				if (width > 2 && clipPath != null)
				{
					oldClip = g.Clip;
					path = new GraphicsPath();
					path.AddPolygon(clipPath);
					g.SetClip(path, CombineMode.Intersect);
				}
                // The effective alpha is the smaller of the requested fade and the colour's own
                // alpha, so a translucent border is never made more opaque.
                p.Color = Color.FromArgb(Math.Min(alpha, color1.A), color1);
                DrawBorderSide(g, p, from, to, fromRadius, toRadius, startAngle, fromPt, toPt);

                // The second pass covers the inner half of the stroke. Pen width is width/2, and
                // the line is moved to the displayRect edge, offset by a quarter of the width.
                if (width > 1 && color2 != Color.Empty)
                {
                    var iw = width / 2;
                    var mw = iw / 2;
                    switch (border)
                    {
                        case ReportComponentDesigner.Border.Top:
                            // For Top and Left the offset gains a pixel when (width + 2) % 4 is 0
                            // or 1. For width 6, iw = 3 and mw = 1, and 8 % 4 = 0 gives mw = 2.
                            // For width 4, 6 % 4 = 2 keeps mw = 1.
                            if ((width + 2) % 4 <= 1)
                                mw++;
                            // Only the coordinate across the side is changed, so the second stroke
                            // keeps the first pass's extent along the side.
                            from.Y = to.Y = displayRect.Top - mw;
                            break;

                        case ReportComponentDesigner.Border.Left:
                            if ((width + 2) % 4 <= 1)
                                mw++;
                            from.X = to.X = displayRect.Left - mw;
                            break;

                        case ReportComponentDesigner.Border.Bottom:
                            from.Y = to.Y = displayRect.Bottom + mw;
                            break;

                        case ReportComponentDesigner.Border.Right:
                            from.X = to.X = displayRect.Right + mw;
                            break;
                    }
                    p.Color = Color.FromArgb(Math.Min(alpha, color2.A), color2);
                    p.Width = iw;
                    DrawBorderSide(g, p, from, to, fromRadius, toRadius, startAngle, fromPt, toPt);
                }
                // The clip is restored before the WindowInset pass, so that 1-pixel inner line is
                // drawn without the trapezoid clip.
                if (oldClip != null)
                {
					g.Clip = oldClip;
				}
				if (path != null)
				{
					path.Dispose();
				}

                // WindowInset adds a 1-pixel line on the innerRect edge in the darkened base
                // colour. Its end point stops one pixel short of innerRect's right or bottom so
                // that it stays inside the rectangle.
                if (style == BorderStyle.WindowInset) // special case (3 pixels wide)
                {
                    switch (border)
                    {
                        case ReportComponentDesigner.Border.Top:
                            to.X = innerRect.Right - 1;
                            from.Y = to.Y = innerRect.Top;
                            break;

                        case ReportComponentDesigner.Border.Left:
                            from.X = to.X = innerRect.Left;
                            to.Y = innerRect.Bottom - 1;
                            break;

                        case ReportComponentDesigner.Border.Bottom:
                            to.X = innerRect.Right - 1;
                            from.Y = to.Y = innerRect.Bottom - 1;
                            break;

                        case ReportComponentDesigner.Border.Right:
                            from.X = to.X = innerRect.Right - 1;
                            to.Y = innerRect.Bottom - 1;
                            break;
                    }
                    // The darkened shade is recomputed from the raw border colour, not from
                    // color1, so it does not depend on which side was shaded in
                    // CalculatePenColors.
                    Color color = ControlPaint.Dark(clr, 0f);
                    p.Color = Color.FromArgb(Math.Min(alpha, color.A), color);
                    p.Width = 1f;
                    DrawBorderSide(g, p, from, to, fromRadius, toRadius, startAngle, fromPt, toPt);
                }
            }
        }

        /// <summary>
        /// Draws the straight part of a side and then up to two 45-degree arcs. The first arc
        /// starts at startAngle in a square of side fromRadius, and the second starts 45 degrees
        /// later in a square of side toRadius. A zero radius skips its arc.
        /// </summary>
        private static void DrawBorderSide(Graphics g, Pen p, Point from, Point to, int fromRadius, int toRadius, 
            int startAngle, BorderSideCalculator extendFuncFrom, BorderSideCalculator extendFuncTo)
        {
            // Without calculators, which happens when the border value matched no side in
            // RenderBorder, nothing is drawn.
            if (extendFuncFrom == null) return;
            // The first calculator yields the arc origins and the second yields the line
            // endpoints. Both are computed from the same unshifted from and to points.
            extendFuncFrom(from, to, out Point fromE, out Point toE);
            extendFuncTo(from, to, out Point fromC, out Point toC);
            g.DrawLine(p, fromC, toC);

            if (fromRadius > 0)
            {
                var pth = new GraphicsPath();
                pth.AddArc(fromE.X, fromE.Y, fromRadius, fromRadius, startAngle, 45);
                g.DrawPath(p, pth);
            }
            if (toRadius > 0)
            {
                var pth1 = new GraphicsPath();
                pth1.AddArc(toE.X, toE.Y, toRadius, toRadius, startAngle + 45, 45);
                g.DrawPath(p, pth1);
            }
        }

        /// <summary>
        /// Builds the pen for a style at the given pixel width, and the caller must dispose it.
        /// Solid, groove, ridge, inset, outset and any other unlisted style keep the default solid
        /// dash style.
        /// </summary>
        private static Pen CreateBorderPen(BorderStyle style, Color color, int width)
        {
            var p = new Pen(color, width);
            switch (style)
            {
                case BorderStyle.Dotted:
                    p.DashStyle = DashStyle.Dot;
                    p.DashCap = DashCap.Round;
                    break;

                case BorderStyle.Dashed:
                    p.DashStyle = DashStyle.Dash;
                    break;

                case BorderStyle.Double:
                    // CompoundArray splits the pen width into two bands, covering 0 to one third
                    // and two thirds to the full width, which leaves a gap of one third between
                    // the two lines.
                    p.CompoundArray = new float[] { 0, 0.33F, 0.67F, 1 };
                    break;

                default:
                    switch (style)
                    {
                        case BorderStyle.DashDot:
                            p.DashStyle = DashStyle.DashDot;
                            break;

                        case BorderStyle.DashDotDot:
                            p.DashStyle = DashStyle.DashDotDot;
                            break;
                    }
                    break;
            }
            return p;
        }

        /// <summary>
        /// Chooses the colour of each pass for a side. color1 is used for the main stroke, and
        /// color2 is used only when it is not Color.Empty, for the half-width second stroke. This
        /// is what gives groove and ridge their two tones.
        /// </summary>
        private static void CalculatePenColors(BorderStyle style, ReportComponentDesigner.Border border, Color color, out Color color1, out Color color2)
        {
            color1 = color;
            color2 = Color.Empty;

            switch (style)
            {
                // None strokes with a transparent colour, so the side still goes through the
                // drawing steps but leaves no visible mark.
                case BorderStyle.None:
                    color1 = Color.Transparent;
                    break;

                // For Groove, Top and Left swap the shades, so the 0.2-darkened colour draws first
                // and the -0.1 shade second. Bottom and Right keep the base colour first. This
                // mirrors the sides of the item.
                case BorderStyle.Groove:
                    color2 = ControlPaint.Dark(color, .2F);
                    if (border == ReportComponentDesigner.Border.Top || border == ReportComponentDesigner.Border.Left)
                    {
                        color1 = color2;
                        color2 = ControlPaint.Dark(color, -.1F);
                    }
                    break;

                // Ridge is the mirror image of Groove: Bottom and Right get the swapped order.
                case BorderStyle.Ridge:
                    color2 = ControlPaint.Dark(color, .2F);
                    if (border == ReportComponentDesigner.Border.Bottom || border == ReportComponentDesigner.Border.Right)
                    {
                        color1 = color2;
                        color2 = ControlPaint.Dark(color, -.1F);
                    }
                    break;

                // Inset darkens only Top and Left, and Outset darkens only Bottom and Right.
                // Neither sets color2, so both are drawn in a single pass.
                case BorderStyle.Inset:
                case BorderStyle.WindowInset:
                    if (border == ReportComponentDesigner.Border.Top || border == ReportComponentDesigner.Border.Left)
                    {
                        color1 = ControlPaint.Dark(color, 0.2F);
                    }
                    break;

                case BorderStyle.Outset:
                    if (border == ReportComponentDesigner.Border.Bottom || border == ReportComponentDesigner.Border.Right)
                    {
                        color1 = ControlPaint.Dark(color, 0.2F);
                    }
                    break;
            }
        }

        #endregion

        #region Parent Clip

        /// <summary>
        /// Gets the ReportComponentDesigner that isn't a frame designer or multiple selection designer.
        /// </summary>
        public static ReportComponentDesigner GetParentDesigner(Glyph g)
        {
            // Returns null when the glyph, its designer or its component is missing, or when the
            // component is not a ReportItem.
            ReportComponentDesigner parentRVDesigner = null;
            // If the designer tree gives no parent yet, the parent is looked up through the site's
            // IDesignerHost. This works only when the item already has both a site and a parent.
            if (g == null || g.ComponentDesigner == null || g.Component as ReportItem == null)
                return null;

            // Let's verify that component is attached already.
            if ((parentRVDesigner = g.ComponentDesigner.Parent as ReportComponentDesigner) == null && (g.Component as ReportItem).Site != null && (g.Component as ReportItem).Parent != null)
            {
                if (((g.Component as ReportItem).Site.GetService(typeof(IDesignerHost)) as IDesignerHost) is IDesignerHost designerHost)
                {
                    parentRVDesigner = designerHost.GetDesigner((IComponent)(g.Component as ReportItem).Parent) as ReportComponentDesigner;
                }
            }

            // A parent without a control glyph is treated the same as having no parent, so callers
            // can rely on ControlGlyph being non-null.
            if (parentRVDesigner == null || parentRVDesigner.ControlGlyph == null)
                return null;

            return parentRVDesigner;
        }

        /// <summary>
        /// Gets the parent clip of a given glyph.
        /// </summary>
        public static Rectangle GetParentClip(Glyph g, ReportComponentDesigner designer, ReportItemDesigner boundDesigner)
        {
            // The clip starts as the designer's client rectangle. When the glyph is bound, it is
            // narrowed to the host's outer client rectangle.
            Rectangle displayRect = GetClientRectangle(designer);
            if (IsBound(g, out boundDesigner))
            {
                if (boundDesigner != null)
                {
                    // The intersection is skipped only when the glyph is itself the bound host and
                    // its item is protected. In that case the item is clipped just to its own
                    // client area.
                    if ((object)boundDesigner != g.ComponentDesigner || !IsItemProtected(g.ComponentDesigner as ReportComponentDesigner))
                        displayRect.Intersect(GetOuterClientRectangle(boundDesigner));
                }
            }
            return displayRect;
        }

        public static void GetParentClipPath(ReportComponentDesigner designer, ReportItemDesigner containerDesigner, Glyph g, Graphics graphics,
            out GraphicsPath clipPath, out Rectangle? clip)
        {
            // A null designer produces an empty outer clip, and the upward walk below does not
            // run.
            Rectangle outerClip = designer != null ? GetParentClip(g, designer, containerDesigner) : Rectangle.Empty;
            GraphicsPath containerClip = GetClipPathForDesigner(designer as ReportItemDesigner, graphics, outerClip);

            if (designer != null)
            {
                // and check parent designers of this component designer
                designer = designer.Parent;
                // The walk climbs through parent designers until one produces a clip path. Each
                // step replaces outerClip with that parent glyph's ClipBounds, and parents without
                // a glyph are skipped.
                while (containerClip == null && designer != null)
                {
                    var parentGlyph = designer.ControlGlyph;
                    if (parentGlyph != null)
                    {
                        outerClip = parentGlyph.ClipBounds;
                        containerClip = GetClipPathForDesigner(designer as ReportItemDesigner, graphics, outerClip);
                    }

                    designer = designer.Parent;
                }
            }

            // At most one output is non-null: a path if one was found, otherwise the rectangle. If
            // no path was found and the rectangle is empty, both outputs are null.
            if (containerClip == null && !outerClip.IsEmpty)
            {
                clipPath = null;
                clip = outerClip;
            }
            else
            {
                clipPath = containerClip;
                clip = null;
            }
        }

        /// <summary>
        /// Checks whether a given glyph is bound or not, and returns the host designer it's bound to.
        /// </summary>
        public static bool IsBound(Glyph g, out ReportItemDesigner designer)
        {
            // A glyph whose behavior forbids moving it is the bound host itself, as long as its
            // designer is a ReportItemDesigner.
            designer = null;
            if (g == null || g.Behavior == null) return false;

            if (!g.Behavior.CanMoveGlyph(g))
            {
                designer = g.ComponentDesigner as ReportItemDesigner;
                return ( designer != null );
            }

            // check whether the direct parent container is bound
            var parentItemDesigner = g.ComponentDesigner == null ?
                null : g.ComponentDesigner.Parent as ReportItemDesigner;

            // Otherwise the search recurses into the direct parent's glyph, so the nearest
            // non-movable ancestor becomes the output designer. It returns false at the top of the
            // chain or at a glyph with no behavior.
            return parentItemDesigner != null && IsBound(parentItemDesigner.ControlGlyph, out designer);
        }

        #endregion

        /// <summary>
        /// Gets the <see cref="Color"/> value checking if the color is a known color.
        /// </summary>
        public static Color CheckKnownColors(Color color)
        {
            // Known and system colours are returned unchanged. Any other colour is rebuilt by
            // ColorTranslator.FromHtml from its Name.
            if (!color.IsKnownColor)
            {
                // color name is hexadecimal value without "#" char, e.g. color.Name = "FF0000" 
                color = ColorTranslator.FromHtml("#" + color.Name);
            }
            return color;
        }

        /// <summary>
        /// The default transparent color value.
        /// </summary>
        public static Color DefaultTransparentColor =>
            Color.FromArgb(0, 254, 0);

        /// <summary>
        /// The default disabled background color.
        /// </summary>
        public static Color DefaultDisabledBackgroundColor => Color.FromKnownColor(KnownColor.ControlLight);

        /// <summary>
        /// Checks whether the given control contains a focused Editor control.
        /// </summary>
        public static bool ContainsFocusedEditor(Control control, Point mousePoint)
        {
            // Returns false for a null control, a control with no children, a control that is not
            // a designer with a glyph, or any item container designer.
            if (control == null) return false;
            if ((control.Controls.Count == 0)) return false;
            
            var designer = control as ReportComponentDesigner;
            if (designer == null || designer.ControlGlyph == null)
                return false;

            if (control is IReportItemContainerDesigner)
                return false;

            // A hit needs exactly one child, which must be a focused rich-text or text editor, and
            // the mouse point must fall inside the designer's glyph bounds.
            if (control.Controls.Count == 1)
            {
                if (((control.Controls[0] is RichTextItemEditor) || (control.Controls[0] is TextEditor)) && control.Controls[0].Focused)
                {
					if (designer.ControlGlyph.Bounds.Contains(mousePoint))
					{
						return true;
					}
				}
			}

            // Otherwise the children are searched depth-first, and the first nested designer that
            // matches ends the search.
            foreach (Control c in control.Controls)
            {
                if (ContainsFocusedEditor(c, mousePoint))
                    return true;
            }
            return false;
		}

		/// <summary>
		/// Checks only the control and its direct children, not deeper descendants, unlike
		/// HasFocusedControl.
		/// </summary>
		public static bool ContainsFocus(Control control)
		{
			if (control == null) return false;
			if (control.Focused) return true;
			foreach(Control c in control.Controls)
			{
				if(c.Focused)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first search that returns the first focused control, which is the control itself
		/// before any child. focused is null when the result is false.
		/// </summary>
		public static bool HasFocusedControl(Control control, out Control focused)
		{
			focused = null;
			if (control == null) return false;
			if (control.Focused)
			{
				focused = control;
				return true;
			}

			foreach (Control c in control.Controls)
			{
				if (HasFocusedControl(c, out focused))
				{
					return true;
				}
			}
			return false;
		}
        #region Helper functions

        /// <summary>
        /// Parses a new empty string expression on each read, so callers never share an instance.
        /// </summary>
        private static ExpressionInfo EmptyExpressionString
        {
            get { return ExpressionInfo.Parse(string.Empty, ExpressionResultType.String); }
        }

        /// <summary>
        /// Null, empty and the literal "Inherit" all map to transparent, and so does any text that
        /// ColorTranslator.FromHtml rejects with an exception. For example, "#FF0000" parses to
        /// red.
        /// </summary>
        public static Color ColorFromString(string color)
        {
            if (string.IsNullOrEmpty(color) || color == "Inherit")
            {
                return Color.Transparent;
            }

            try
            {
                return ColorTranslator.FromHtml(color);
            }
            catch (Exception)
            {
                return Color.Transparent;
            }
        }

        /// <summary>
        /// Treats null, the empty expression and an expression made of two double quotes, which is
        /// an empty string literal, as empty. Every other expression counts as set.
        /// </summary>
        public static bool IsEmptyExpression(ExpressionInfo exp)
        {
            if (exp == null)
                return true;

            if (exp == ExpressionInfo.FromString(string.Empty))
                return true;

            if (exp == ExpressionInfo.FromString("\"\""))
                return true;

            return false;
        }

        /// <summary>
        /// Create font from component's styles based on parameter values found
        /// </summary>
        /// <param name="designer"></param>
        /// <returns></returns>
        public static FontInfo CreateFontFrodalteVikStyles(ReportComponentDesigner designer)
        {
            // Builds the designer-time font from the computed style. Family, size, weight, style
            // and decoration are each evaluated through the designer's Evaluator, and defaults
            // fill any gaps.
            if (designer == null)
                throw new ArgumentNullException(nameof(designer));

            IFont styleFont;

            styleFont = designer.StyleDesigner.ComputedStyle.Font;

            var font_FontWeight = designer.Evaluator.EvaluateAsString(styleFont.FontWeight);
            var font_FontStyle = designer.Evaluator.EvaluateAsString(styleFont.FontStyle);


            ExpressionInfo decoration;
            // Text decoration is read from the designer's shadow property when it exists.
            // Otherwise it evaluates an empty string expression.
            var decorationDescriptor = designer.ShadowProperties["TextDecoration"];
            if (decorationDescriptor != null)
            {
                decoration = decorationDescriptor.GetComputedValue(designer.Component) as ExpressionInfo;
            }
            else
            {
                decoration = EmptyExpressionString;
            }

            // ToLowerInvariant - to recognize upper-cased variants of decoration strings
            var font_FontDecoration = designer.Evaluator.EvaluateAsString(decoration).ToLowerInvariant();
            // The family stays empty unless a non-empty expression is set, and an empty result
            // after evaluation falls back to DefaultFontFamily.
            string font_Family = "";


            if (styleFont.FontFamily != null && styleFont.FontFamily.Expression.Length > 0)
            {
                font_Family = designer.Evaluator.EvaluateAsString(styleFont.FontFamily);
            }

            if (string.IsNullOrEmpty(font_Family))
                font_Family = DefaultFontFamily;

            float designerFontHeight = 0;
            // Font size: converted to points
            if (styleFont.FontSize != null && styleFont.FontSize.Expression.Length > 0)
            {
                // The evaluated size text is parsed as a Length and converted to points. An
                // invalid or empty length leaves the height at 0.
                var fontSize = new Length(designer.Evaluator.EvaluateAsString(styleFont.FontSize));
                if (fontSize.IsValid)
                {
                    if (!Length.Empty.Equals(fontSize))
                        designerFontHeight = fontSize.ToPoints();
                }
            }

            // Any height under 1 point in magnitude, including the 0 left by a missing or invalid
            // size, becomes DefaultFontHeight. For example, "0.5pt" gives 0.5, which falls below 1
            // and is replaced.
            if (Math.Abs(designerFontHeight) < 1)
                designerFontHeight = DefaultFontHeight;

            // Only the height passes through the conversion service's ScaleFontSize. Family,
            // style, weight and the lower-cased decoration are passed as evaluated.
            return new FontInfo(font_Family,designer.ConversionService.ScaleFontSize(designerFontHeight), font_FontStyle, font_FontWeight, font_FontDecoration);
        }

        /// <summary>
        /// Returns whether a font is bold or not
        /// depending on a given style attribute.
        /// </summary>
        public static bool IsBold(string fontWeight)
        {
            if (string.IsNullOrEmpty(fontWeight))
                return false;

            // Lower-casing with the invariant culture makes the match case-insensitive regardless
            // of the UI culture, so "Bold" matches "bold".
            var weight = fontWeight.ToLower(CultureInfo.InvariantCulture);

            // Weights 600 to 900 and the listed keywords count as bold. "500", "normal" and any
            // unrecognised text return false.
            switch (weight)
            {
                case "600":
                case "700":
                case "800":
                case "900":
                case "bold":
                case "bolder":
                case "extrabold":
                case "heavy":
                case "semibold":
                    return true;
                default:
                    return false;
            }
        }
		#endregion
	}
}

/*
 * Paints report item borders on the designer surface and answers clip and focus questions for
 * glyphs and controls. RenderBorder draws one side at a time: it takes that side's width, style
 * and colour from the designer's BorderStyles, then picks endpoints, a start angle and two
 * endpoint calculators for the side. DrawBorderSide turns these into one straight segment and up
 * to two 45-degree corner arcs. GetCornerRounding and GetRadiusesForBorder work out corner radii
 * from a designer's RoundingRadius expressions, clamped to the item size and converted to display
 * pixels. The parent, binding and clip helpers walk designer parents to find what a child glyph is
 * clipped to, and the focus helpers search WinForms control trees.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.PageReportModel;
using BorderStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static partial class DesignerUtilities
    {
        /// <summary>
        /// Resolves one corner's rounding for a designer that implements IRoundingRadiusHolder. It
        /// reads that corner's expression, falls back to the Default expression when the corner's
        /// is empty, and evaluates it as a Length. It returns twice the radius in the unit the
        /// expression was written in, clamped so it never exceeds the item's width or height.
        /// </summary>
        private static Length GetCornerRounding(Corner corner, float defaultRadius, ReportComponentDesigner reportComponentDesigner)
        {
            // A hard cast, so this throws if the designer doesn't implement
            // IRoundingRadiusHolder. GetRadiusesForBorder checks for this before calling here.
            var roundedShapeDesigner = (IRoundingRadiusHolder)reportComponentDesigner;
            GrapeCity.Enterprise.Data.Expressions.ExpressionInfo roundingRadiusExpression;

            // Only the four named corners are mapped; any other Corner value returns Length.Empty
            // without evaluating anything.
            switch (corner)
            {
                case Corner.TopLeft:
                    roundingRadiusExpression = roundedShapeDesigner.RoundingRadius.TopLeft;
                    break;
                case Corner.TopRight:
                    roundingRadiusExpression = roundedShapeDesigner.RoundingRadius.TopRight;
                    break;
                case Corner.BottomRight:
                    roundingRadiusExpression = roundedShapeDesigner.RoundingRadius.BottomRight;
                    break;
                case Corner.BottomLeft:
                    roundingRadiusExpression = roundedShapeDesigner.RoundingRadius.BottomLeft;
                    break;
                default:
                    return Length.Empty;
            }

            // An empty per-corner expression, as judged by IsEmptyExpression, means the corner
            // inherits the shape-wide Default radius.
            if (IsEmptyExpression(roundingRadiusExpression))
            {
                roundingRadiusExpression = roundedShapeDesigner.RoundingRadius.Default;
            }

            var cornerRounding = reportComponentDesigner.Evaluator.EvaluateAsLength(roundingRadiusExpression);
            // The doubled value is a diameter, which is why it is clamped against the full item
            // size below. Example: a radius of 144 twips on an item 200 by 100 twips gives 288,
            // then min(200, 288) = 200, then min(100, 200) = 100. An undefined evaluation uses
            // defaultRadius instead.
            var rounding = (cornerRounding.IsUndefined ? defaultRadius : cornerRounding.ToTwips()) * 2;
            // Stops a negative radius expression from producing a negative diameter.
            rounding = Math.Max(0, rounding);
            // The glyph's display size is converted to design units in the radius's original unit.
            // A zero or negative width or height skips its clamp, so an item that has no size yet
            // keeps the unclamped value.
            var itemDesignSize = reportComponentDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(reportComponentDesigner.ControlGlyph.Bounds.Size, cornerRounding.OriginalUnit);
            var itemWidthTwips = itemDesignSize.Width.ToTwips();
            if (itemWidthTwips > 0)
            {
                rounding = Math.Min(itemWidthTwips, rounding);
            }

            var itemHeightTwips = itemDesignSize.Height.ToTwips();
            if (itemHeightTwips > 0)
            {
                rounding = Math.Min(itemHeightTwips, rounding);
            }

            // Converted back from twips into the radius's original unit so callers see the same
            // unit the user entered.
            return Length.FromTwips(rounding, cornerRounding.OriginalUnit);
        }

        /// <summary>
        /// Returns the two corner roundings at the ends of one border side, in display pixels,
        /// packed into a Size. Width holds the "from" corner and Height the "to" corner; neither is
        /// a real width or height. A designer without IRoundingRadiusHolder gets Size.Empty,
        /// meaning no rounding at either end.
        /// </summary>
        private static Size GetRadiusesForBorder(ReportComponentDesigner.Border border, ReportComponentDesigner roundedShapeDesigner)
        {
            var roundedShapeViewModel = roundedShapeDesigner as IRoundingRadiusHolder;
            if (roundedShapeViewModel == null)
            {
                return Size.Empty;
            }

            var defaultRadius = roundedShapeDesigner.Evaluator.EvaluateAsLength(roundedShapeViewModel.RoundingRadius.Default).ToTwips();
            Length fromCornerRoundingTwips = null;
            Length toCornerRoundingTwips = null;

            // Each side's corners follow a clockwise walk around the item. Left goes bottom-left
            // to top-left, Top goes top-left to top-right, Right goes top-right to bottom-right,
            // and Bottom goes bottom-right to bottom-left.
            switch (border)
            {
                case ReportComponentDesigner.Border.Left:
                    fromCornerRoundingTwips = GetCornerRounding(Corner.BottomLeft, defaultRadius, roundedShapeDesigner);
                    toCornerRoundingTwips = GetCornerRounding(Corner.TopLeft, defaultRadius, roundedShapeDesigner);
                    break;
                case ReportComponentDesigner.Border.Top:
                    fromCornerRoundingTwips = GetCornerRounding(Corner.TopLeft, defaultRadius, roundedShapeDesigner);
                    toCornerRoundingTwips = GetCornerRounding(Corner.TopRight, defaultRadius, roundedShapeDesigner);
                    break;
                case ReportComponentDesigner.Border.Right:
                    fromCornerRoundingTwips = GetCornerRounding(Corner.TopRight, defaultRadius, roundedShapeDesigner);
                    toCornerRoundingTwips = GetCornerRounding(Corner.BottomRight, defaultRadius, roundedShapeDesigner);
                    break;
                case ReportComponentDesigner.Border.Bottom:
                    fromCornerRoundingTwips = GetCornerRounding(Corner.BottomRight, defaultRadius, roundedShapeDesigner);
                    toCornerRoundingTwips = GetCornerRounding(Corner.BottomLeft, defaultRadius, roundedShapeDesigner);
                    break;
            }

            int fromCornerRounding;
            // Left and Right corners are converted with ToDisplayWidth and the rest with
            // ToDisplayHeight. The same split is repeated for the "to" corner below.
            switch (border)
            {
                case ReportComponentDesigner.Border.Left:
                case ReportComponentDesigner.Border.Right:
                    fromCornerRounding = roundedShapeDesigner.ConversionService.ToDisplayWidth(fromCornerRoundingTwips);
                    break;
                default:
                    fromCornerRounding = roundedShapeDesigner.ConversionService.ToDisplayHeight(fromCornerRoundingTwips);
                    break;
            }

            int toCornerRounding;
            switch (border)
            {
                case ReportComponentDesigner.Border.Left:
                case ReportComponentDesigner.Border.Right:
                    toCornerRounding = roundedShapeDesigner.ConversionService.ToDisplayWidth(toCornerRoundingTwips);
                    break;
                default:
                    toCornerRounding = roundedShapeDesigner.ConversionService.ToDisplayHeight(toCornerRoundingTwips);
                    break;
            }

            return new Size(fromCornerRounding, toCornerRounding);
        }

        /// <summary>
        /// Draws one side of a designer's border in up to three passes: the main stroke, an inner
        /// stroke for two-tone styles, and a one-pixel inner line for WindowInset. The alpha
        /// argument caps the opacity of every pass. Corner radii come from
        /// GetRoundingsFromDesigner, with Width used for the side's start corner and Height for its
        /// end corner.
        /// </summary>
        private static void RenderBorder(Graphics graphics, ReportComponentDesigner designer, Rectangle clientRect, Rectangle displayRect, ReportComponentDesigner.Border border, int alpha)
        {
            var borderData = new BorderGeometry();
            var width = designer.BorderStyles.GetWidth(border);
            // A zero-width side draws nothing at all, not even the WindowInset line.
            if (width == 0)
            {
                return;
            }

            var bounds = designer.ControlGlyph.ControlBounds;
            borderData.from = new Point(0, 0);
            var to = new Point(0, 0);
            Point[] corners = null;
            var radiuses = GetRoundingsFromDesigner(designer, border);
            borderData.fromRadius = radiuses.Width;
            borderData.toRadius = radiuses.Height;
            int arcAngle = 0;
            EndpointCalculator arcDeriveMethod = null;
            EndpointCalculator sideDeriveMethod = null;
            // Even widths push the Bottom and Right strokes one pixel outward; Top and Left are
            // not shifted. Example: a width of 4 draws the bottom stroke at bounds.Bottom + 1,
            // while a width of 3 draws it at bounds.Bottom.
            var offsetAdjustment = width % 2 == 0 ? 1 : 0;
            int offset;
            switch (border)
            {
                case ReportComponentDesigner.Border.Top:
                    // Wide borders span the client rectangle and get a clip polygon; a one-pixel
                    // border spans the control bounds and is never clipped.
                    if (width > 1)
                    {
                        borderData.from = new Point(clientRect.Left, bounds.Top);
                        to = new Point(clientRect.Right, bounds.Top);

                        #region Convex side

                        // The clip quadrilateral runs from the outer client edge to the inner
                        // edge, inset by half the corner radius at each end. Math.Max and Math.Min
                        // stop it from crossing displayRect. The polygon keeps each thick side
                        // inside its own band so neighbouring sides don't paint over each other at
                        // the corners.
                        corners = new[]
                            {
                                new Point(clientRect.Left, clientRect.Top), new Point(clientRect.Right, clientRect.Top),
                                new Point(Math.Min(clientRect.Right - (borderData.toRadius / 2), displayRect.Right), Math.Max(clientRect.Top + (borderData.toRadius / 2), displayRect.Top)),
                                new Point(Math.Max(clientRect.Left + (borderData.fromRadius / 2), displayRect.Left), Math.Max(clientRect.Top + (borderData.fromRadius / 2), displayRect.Top))
                            };

                        #endregion
                    }
                    else
                    {
                        borderData.from = new Point(bounds.Left, bounds.Top);
                        to = new Point(bounds.Right, bounds.Top);
                    }

                    // Each corner's 90-degree arc is split between its two sides at 45 degrees,
                    // measured clockwise from the x axis as GDI+ does. Top draws 225 to 270 at
                    // top-left and 270 to 315 at top-right. Left draws 135 to 180 and 180 to 225,
                    // Right 315 to 360 and 0 to 45, Bottom 45 to 90 and 90 to 135.
                    arcAngle = 225;
                    arcDeriveMethod = new EndpointCalculator(borderData.ShiftToEndLeft);
                    sideDeriveMethod = new EndpointCalculator(borderData.ShrinkBothHorizontal);
                    break;

                case ReportComponentDesigner.Border.Left:
                    if (width > 1)
                    {
                        borderData.from = new Point(bounds.Left, clientRect.Top);
                        to = new Point(bounds.Left, clientRect.Bottom);

                        #region Convex side

                        corners = new[]
                            {
                                new Point(clientRect.Left, clientRect.Top), new Point(Math.Max(clientRect.Left + (borderData.toRadius / 2), displayRect.Left), Math.Max(clientRect.Top + (borderData.toRadius / 2), displayRect.Top)),
                                new Point(Math.Max(clientRect.Left + (borderData.fromRadius / 2), displayRect.Left), Math.Min(clientRect.Bottom - (borderData.fromRadius / 2), displayRect.Bottom)), new Point(clientRect.Left, clientRect.Bottom)
                            };

                        #endregion
                    }
                    else
                    {
                        borderData.from = new Point(bounds.Left, bounds.Top);
                        to = new Point(bounds.Left, bounds.Bottom);
                    }

                    arcAngle = 135;
                    arcDeriveMethod = new EndpointCalculator(borderData.ShiftFromUpAndSwap);
                    sideDeriveMethod = new EndpointCalculator(borderData.ShrinkBothVertical);
                    break;

                case ReportComponentDesigner.Border.Bottom:
                    offset = bounds.Bottom + offsetAdjustment;
                    if (width > 1)
                    {
                        borderData.from = new Point(clientRect.Left, offset);
                        to = new Point(clientRect.Right, offset);

                        #region Convex side

                        corners = new[]
                            {
                                new Point(clientRect.Left, clientRect.Bottom), new Point(Math.Max(clientRect.Left + (borderData.toRadius / 2), displayRect.Left), Math.Min(clientRect.Bottom - (borderData.toRadius / 2), displayRect.Bottom)),
                                new Point(Math.Min(clientRect.Right - (borderData.fromRadius / 2), displayRect.Right), Math.Min(clientRect.Bottom - (borderData.fromRadius / 2), displayRect.Bottom)), new Point(clientRect.Right, clientRect.Bottom)
                            };

                        #endregion
                    }
                    else
                    {
                        borderData.from = new Point(bounds.Left, offset);
                        to = new Point(bounds.Right, offset);
                    }

                    arcAngle = 45;
                    arcDeriveMethod = new EndpointCalculator(borderData.ShiftFromDiagonal);
                    sideDeriveMethod = new EndpointCalculator(borderData.ShrinkHorizontalMixed);
                    break;

                case ReportComponentDesigner.Border.Right:
                    offset = bounds.Right + offsetAdjustment;
                    if (width > 1)
                    {
                        borderData.from = new Point(offset, clientRect.Top);
                        to = new Point(offset, clientRect.Bottom);

                        #region Convex side

                        corners = new[]
                            {
                                new Point(clientRect.Right, clientRect.Bottom), new Point(Math.Min(clientRect.Right - (borderData.toRadius / 2), displayRect.Right), Math.Min(clientRect.Bottom - (borderData.toRadius / 2), displayRect.Bottom)),
                                new Point(Math.Min(clientRect.Right - (borderData.fromRadius / 2), displayRect.Right), Math.Max(clientRect.Top + (borderData.fromRadius / 2), displayRect.Top)), new Point(clientRect.Right, clientRect.Top)
                            };

                        #endregion
                    }
                    else
                    {
                        borderData.from = new Point(offset, bounds.Top);
                        to = new Point(offset, bounds.Bottom);
                    }

                    arcAngle = 315;
                    arcDeriveMethod = new EndpointCalculator(borderData.ShiftFromLeftAndBothTo);
                    sideDeriveMethod = new EndpointCalculator(borderData.ShrinkVerticalFrom);
                    break;
            }

            var style = designer.BorderStyles.GetStyle(border);
            var color = designer.BorderStyles.GetColor(border);
            // The pen is created with the side's full width and style dash pattern. Its colour is
            // replaced before every pass, and the using block disposes it after the last one.
            using (var pen = CreateBorderPen(style, color, width))
            {
                Color primaryColor;
                Color secondaryColor;
                CalculatePenColors(style, border, color, out primaryColor, out secondaryColor);
                Region originalClip = null;
                GraphicsPath path = null;
                // Clipping is applied only for widths above 2, even though a polygon is built for
                // any width above 1. The current clip is saved first so it can be put back once
                // the two-tone passes are done.
                if (width > 2 && corners != null)
                {
                    #region Convex side

                    originalClip = graphics.Clip;
                    path = new GraphicsPath();
                    path.AddPolygon(corners);
                    graphics.SetClip(path, CombineMode.Intersect);

                    #endregion
                }

                // The alpha argument caps the colour's own alpha and can never raise it, so a
                // translucent border colour stays translucent.
                pen.Color = System.Drawing.Color.FromArgb(Math.Min(alpha, primaryColor.A), primaryColor);
                DrawBorderSide(graphics, pen, borderData.from, to, borderData.fromRadius, borderData.toRadius, arcAngle, arcDeriveMethod, sideDeriveMethod);

                #region Concave side

                // Only Groove and Ridge set a secondary colour in CalculatePenColors, so this
                // second, half-width stroke appears only for those styles, and only when the width
                // is above 1.
                if (width > 1 && secondaryColor != Color.Empty)
                {
                    // The inner stroke is half the width and sits just inside displayRect.
                    // Example: width 6 gives half 3 and shift 1; for Top and Left, (6 + 2) % 4 = 0
                    // adds one, so the line is drawn at displayRect.Top - 2. Bottom and Right get
                    // no extra step.
                    var half = width / 2;
                    var shift = half / 2;
                    switch (border)
                    {
                        case ReportComponentDesigner.Border.Top:
                            if ((width + 2) % 4 <= 1)
                            {
                                shift++;
                            }

                            borderData.from.Y = to.Y = displayRect.Top - shift;
                            break;
                        case ReportComponentDesigner.Border.Left:
                            if ((width + 2) % 4 <= 1)
                            {
                                shift++;
                            }

                            borderData.from.X = to.X = displayRect.Left - shift;
                            break;
                        case ReportComponentDesigner.Border.Bottom:
                            borderData.from.Y = to.Y = displayRect.Bottom + shift;
                            break;
                        case ReportComponentDesigner.Border.Right:
                            borderData.from.X = to.X = displayRect.Right + shift;
                            break;
                    }

                    pen.Color = System.Drawing.Color.FromArgb(Math.Min(alpha, secondaryColor.A), secondaryColor);
                    pen.Width = half;
                    DrawBorderSide(graphics, pen, borderData.from, to, borderData.fromRadius, borderData.toRadius, arcAngle, arcDeriveMethod, sideDeriveMethod);
                }

                #endregion

                #region Clip restoration

                // The clip is restored before the WindowInset pass, so that one-pixel line is not
                // limited by the corner polygon.
                if (originalClip != null)
                {
                    graphics.Clip = originalClip;
                }

                if (path != null)
                {
                    path.Dispose();
                }

                #endregion

                #region Window inset style

                // WindowInset adds a one-pixel line along the inner edge of clientRect. The "to"
                // end is pulled in by one pixel so the line stays inside the rectangle's right or
                // bottom edge.
                if (style == BorderStyle.WindowInset)
                {
                    switch (border)
                    {
                        case ReportComponentDesigner.Border.Top:
                            to.X = clientRect.Right - 1;
                            borderData.from.Y = to.Y = clientRect.Top;
                            break;
                        case ReportComponentDesigner.Border.Left:
                            borderData.from.X = to.X = clientRect.Left;
                            to.Y = clientRect.Bottom - 1;
                            break;
                        case ReportComponentDesigner.Border.Bottom:
                            to.X = clientRect.Right - 1;
                            borderData.from.Y = to.Y = clientRect.Bottom - 1;
                            break;
                        case ReportComponentDesigner.Border.Right:
                            borderData.from.X = to.X = clientRect.Right - 1;
                            to.Y = clientRect.Bottom - 1;
                            break;
                    }

                    var primary = ControlPaint.Dark(color, 0f);
                    pen.Color = System.Drawing.Color.FromArgb(Math.Min(alpha, primary.A), primary);
                    pen.Width = 1;
                    DrawBorderSide(graphics, pen, borderData.from, to, borderData.fromRadius, borderData.toRadius, arcAngle, arcDeriveMethod, sideDeriveMethod);
                }

                #endregion
            }
        }

        /// <summary>
        /// Draws one border side as a straight segment plus up to two 45-degree arcs.
        /// sideDeriveMethod supplies the segment's endpoints and arcDeriveMethod supplies the
        /// top-left corners of the arcs' bounding squares. The second arc starts where the first
        /// one ends, at fromAngle + 45.
        /// </summary>
        private static void DrawBorderSide(Graphics canvas, Pen pen, Point from, Point to, int fromRadius, int toRadius, int fromAngle, EndpointCalculator arcDeriveMethod, EndpointCalculator sideDeriveMethod)
        {
            // A side not matched by RenderBorder's switch leaves the calculators null, and then
            // nothing is drawn.
            if (arcDeriveMethod == null)
            {
                return;
            }

            Point arcTo, nextTo;
            arcDeriveMethod(from, to, out arcTo, out nextTo);
            Point arcFrom, nextFrom;
            sideDeriveMethod(from, to, out arcFrom, out nextFrom);
            canvas.DrawLine(pen, arcFrom, nextFrom);
            // The radius values are used as the width and height of the arc's bounding square,
            // which is why GetCornerRounding doubles them. A zero radius skips that arc, leaving a
            // square corner.
            if (fromRadius > 0)
            {
                var path = new GraphicsPath();
                path.AddArc(arcTo.X, arcTo.Y, fromRadius, fromRadius, fromAngle, 45);
                canvas.DrawPath(pen, path);
            }

            if (toRadius > 0)
            {
                var path = new GraphicsPath();
                path.AddArc(nextTo.X, nextTo.Y, toRadius, toRadius, fromAngle + 45, 45);
                canvas.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// Builds a pen of the given colour and width with the style's dash pattern. Styles not
        /// listed here, such as Solid, Groove or Inset, keep a plain solid pen and differ only
        /// through the colours from CalculatePenColors.
        /// </summary>
        private static Pen CreateBorderPen(BorderStyle style, Color color, int width)
        {
            var pen = new Pen(color, width);
            switch (style)
            {
                case BorderStyle.Dotted:
                    pen.DashStyle = DashStyle.Dot;
                    pen.DashCap = DashCap.Round;
                    break;
                case BorderStyle.Dashed:
                    pen.DashStyle = DashStyle.Dash;
                    break;
                case BorderStyle.Double:
                    // The compound array gives two bands, 0 to 0.33 and 0.67 to 1 of the pen
                    // width, with a gap between them, so one stroke draws both lines of a double
                    // border.
                    pen.CompoundArray = new[] { .0f, .33f, .67f, 1.0f };
                    break;
                case BorderStyle.DashDot:
                    pen.DashStyle = DashStyle.DashDot;
                    break;
                case BorderStyle.DashDotDot:
                    pen.DashStyle = DashStyle.DashDotDot;
                    break;
            }

            return pen;
        }

        /// <summary>
        /// Chooses the main colour and an optional second colour for one side from the border
        /// style. Color.Empty as the second colour tells RenderBorder to skip its inner pass. None
        /// makes the main colour transparent, so the side still goes through the drawing calls but
        /// shows nothing.
        /// </summary>
        private static void CalculatePenColors(BorderStyle style, ReportComponentDesigner.Border border, Color borderColor, out Color primaryColor, out Color secondaryColor)
        {
            primaryColor = borderColor;
            secondaryColor = Color.Empty;
            switch (style)
            {
                case BorderStyle.None:
                    primaryColor = Color.Transparent;
                    break;
                // Groove uses the ControlPaint.Dark(.2f) shade as the main colour on Top and Left,
                // with a Dark(-.1f) shade inside. Bottom and Right keep the border colour outside
                // and the .2f shade inside.
                case BorderStyle.Groove:
                    secondaryColor = ControlPaint.Dark(borderColor, .2f);
                    {
                        if (border == ReportComponentDesigner.Border.Top || border == ReportComponentDesigner.Border.Left)
                        {
                            primaryColor = secondaryColor;
                            secondaryColor = ControlPaint.Dark(borderColor, -.1f);
                        }
                    }
                    break;
                // Ridge is the mirror of Groove: the colour swap happens on Bottom and Right
                // instead of Top and Left.
                case BorderStyle.Ridge:
                    secondaryColor = ControlPaint.Dark(borderColor, .2f);
                    {
                        if (border == ReportComponentDesigner.Border.Bottom || border == ReportComponentDesigner.Border.Right)
                        {
                            primaryColor = secondaryColor;
                            secondaryColor = ControlPaint.Dark(borderColor, -.1f);
                        }
                    }
                    break;
                // Inset and WindowInset shade Top and Left with Dark(.2f); Outset below shades
                // Bottom and Right instead. Neither sets a second colour.
                case BorderStyle.Inset:
                case BorderStyle.WindowInset:
                {
                    if (border == ReportComponentDesigner.Border.Top || border == ReportComponentDesigner.Border.Left)
                    {
                        primaryColor = ControlPaint.Dark(borderColor, .2f);
                    }
                }

                    break;
                case BorderStyle.Outset:
                {
                    if (border == ReportComponentDesigner.Border.Bottom || border == ReportComponentDesigner.Border.Right)
                    {
                        primaryColor = ControlPaint.Dark(borderColor, .2f);
                    }
                }

                    break;
            }
        }

        /// <summary>
        /// Finds the ReportComponentDesigner of a glyph's parent item. It returns null when the
        /// glyph has no designer, its component isn't a ReportItem, or the parent found has no
        /// ControlGlyph.
        /// </summary>
        public static ReportComponentDesigner GetParentDesigner(this Glyph glyph)
        {
            ReportComponentDesigner parentDesigner = null;
            if (glyph == null || glyph.ComponentDesigner == null || !(glyph.Component is ReportItem component))
            {
                return null;
            }

            // When the designer's own Parent is not a ReportComponentDesigner, the parent item's
            // designer is looked up through the component's IDesignerHost instead. This needs both
            // a Site and a Parent on the component.
            if ((parentDesigner = glyph.ComponentDesigner.Parent as ReportComponentDesigner) == null && component.Site != null && component.Parent != null)
            {
                if (component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost host)
                {
                    parentDesigner = host.GetDesigner(component.Parent) as ReportComponentDesigner;
                }
            }

            return parentDesigner?.ControlGlyph == null ? null : parentDesigner;
        }

        /// <summary>
        /// Returns the rectangle a child glyph is clipped to: the parent's client rectangle,
        /// narrowed to the binding designer's outer client rectangle when the glyph is bound.
        /// </summary>
        public static Rectangle GetParentClip(Glyph glyph, ReportComponentDesigner parentDesigner, ReportItemDesigner bindingDesigner)
        {
            var parentRect = GetClientRectangle(parentDesigner);
            // The narrowing is skipped only when the glyph is bound to itself and its own designer
            // is protected. A glyph bound through an ancestor is always narrowed.
            if (IsBound(glyph, out bindingDesigner) && bindingDesigner != null && (bindingDesigner != glyph.ComponentDesigner || !IsItemProtected(glyph.ComponentDesigner as ReportComponentDesigner)))
            {
                parentRect.Intersect(GetOuterClientRectangle(bindingDesigner));
            }

            return parentRect;
        }
        
        /// <summary>
        /// Produces exactly one of two clip forms for a glyph: a GraphicsPath, or a rectangle when
        /// no path exists. It tries the parent designer first, then walks up ancestors until one
        /// yields a path.
        /// </summary>
        public static void GetParentClipPath(ReportComponentDesigner parentDesigner, ReportItemDesigner bindingDesigner, Glyph glyph, Graphics graphics, out GraphicsPath clipPath, out Rectangle? clipRectangle)
        {
            var parentRect = parentDesigner != null ? GetParentClip(glyph, parentDesigner, bindingDesigner) : new Rectangle();
            var parentPath = GetClipPathForDesigner(parentDesigner as ReportItemDesigner, graphics, parentRect);
            if (parentDesigner != null)
            {
                parentDesigner = parentDesigner.Parent;
                // Each ancestor with a glyph replaces parentRect with its ClipBounds, so when no
                // path is found the rectangle reported is that of the last ancestor tried.
                while (parentPath == null && parentDesigner != null)
                {
                    var parentGlyph = parentDesigner.ControlGlyph;
                    if (parentGlyph != null)
                    {
                        parentRect = parentGlyph.ClipBounds;
                        parentPath = GetClipPathForDesigner(parentDesigner as ReportItemDesigner, graphics, parentRect);
                    }

                    parentDesigner = parentDesigner.Parent;
                }
            }

            // The rectangle form is used only when no path was found and the rectangle has area;
            // otherwise both outputs can end up null.
            if (parentPath == null && !parentRect.IsEmpty)
            {
                clipPath = null;
                clipRectangle = parentRect;
                return;
            }

            clipPath = parentPath;
            clipRectangle = null;
        }

        /// <summary>
        /// Reports whether a glyph is bound, meaning it or one of its ancestors cannot be moved by
        /// its behavior, and returns the designer of the first such glyph. A glyph with no behavior
        /// ends the search as unbound.
        /// </summary>
        public static bool IsBound(this Glyph glyph, out ReportItemDesigner bindingDesigner)
        {
            bindingDesigner = null;
            if (glyph == null || glyph.Behavior == null)
            {
                return false;
            }

            // A glyph its behavior won't move is bound to its own designer. It counts only if that
            // designer is a ReportItemDesigner.
            if (!glyph.Behavior.CanMoveGlyph(glyph))
            {
                bindingDesigner = glyph.ComponentDesigner as ReportItemDesigner;
                return bindingDesigner != null;
            }

            // A movable glyph is bound exactly when its parent's glyph is, found by recursing up
            // the ReportItemDesigner parent chain.
            var parentDesigner = glyph.ComponentDesigner == null ? null : glyph.ComponentDesigner.Parent as ReportItemDesigner;
            return parentDesigner != null && IsBound(parentDesigner.ControlGlyph, out bindingDesigner);
        }

        /// <summary>
        /// Gets the default transparent colour.
        /// </summary>
        /// <value>The default transparent colour.</value>
        public static Color DefaultTransparentColor
        {
            get => Color.FromArgb(0, 254, 0);
        }

        /// <summary>
        /// Gets the default disabled background colour.
        /// </summary>
        /// <value>The default disabled background colour.</value>
        public static Color DefaultDisabledBackgroundColor
        {
            get => Color.FromKnownColor(KnownColor.ControlLight);
        }

        /// <summary>
        /// Checks if the color is a known color.
        /// </summary>
        /// <param name="selectedColor"></param>
        /// <returns></returns>
        public static Color CheckKnownColors(this Color selectedColor)
        {
            // A colour that isn't a named system or web colour is rebuilt by parsing "#" followed
            // by its Name through ColorTranslator.FromHtml. A known colour is returned unchanged.
            if (!selectedColor.IsKnownColor)
            {
                selectedColor = ColorTranslator.FromHtml("#" + selectedColor.Name);
            }

            return selectedColor;
        }

        /// <summary>
        /// Checks if the control contains a focused editor.
        /// </summary>
        /// <param name="control">The control.</param>        
        /// <returns></returns>
        public static bool ContainsFocusedEditor(this Control control, Point point)
        {
            // The search follows only controls that are ReportComponentDesigners with a glyph; any
            // other control ends its branch with false.
            if (control == null || control.Controls.Count == 0)
            {
                return false;
            }

            var designer = control as ReportComponentDesigner;
            if (designer == null || designer.ControlGlyph == null)
            {
                return false;
            }

            // Container designers return false without checking their children, so an editor
            // nested inside a container is not found through the container.
            if (control is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemContainerDesigner)
            {
                return false;
            }

            // A match needs the designer's single child to be a focused RichTextItemEditor or
            // TextEditor, and the point to lie inside the designer's glyph bounds.
            if (control.Controls.Count == 1)
            {
                if (control.Controls[0] is RichTextItemEditor || control.Controls[0] is TextEditor)
                {
                    if (control.Controls[0].Focused)
                    {
                        if (designer.ControlGlyph.Bounds.Contains(point))
                        {
                            return true;
                        }
                    }
                }
            }

            // Otherwise each child is searched the same way, depth first, stopping at the first
            // match.
            foreach (var child in control.Controls)
            {
                if (ContainsFocusedEditor((Control)child, point))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if the control, or one of its direct children contains focus.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public static bool ContainsFocus(Control control)
        {
            // Only the control and its direct children are checked; a focused grandchild is not
            // detected. HasFocusedControl below searches the whole tree.
            if (control == null)
            {
                return false;
            }

            if (control.Focused)
            {
                return true;
            }

            foreach (var child in control.Controls)
            {
                if (((Control)child).Focused)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if the given control, or any of it's children has focus.  Returns the focused control.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="focusedControl"></param>
        /// <returns></returns>
        public static bool HasFocusedControl(this Control control, out Control focusedControl)
        {
            // The search is depth first and stops at the first focused control; when nothing has
            // focus, focusedControl is left null.
            focusedControl = null;
            if (control == null)
            {
                return false;
            }

            if (control.Focused)
            {
                focusedControl = control;
                return true;
            }

            foreach (var child in control.Controls)
            {
                if (HasFocusedControl((Control)child, out focusedControl))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Represents an empty ExpressionInfo object.
        /// </summary>
        private static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo EmptyExpressionString => GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty, default(GrapeCity.Enterprise.Data.Expressions.ExpressionResultType));

        /// <summary>
        /// Gets a Color object from a valid css color string.
        /// </summary>
        public static Color ColorFromString(this string color)
        {
            // Null, empty and the literal "Inherit" all map to Transparent rather than to a
            // colour.
            if (string.IsNullOrEmpty(color) || color == "Inherit")
            {
                return Color.Transparent;
            }

            // ColorTranslator.FromHtml accepts hex forms such as "#FF0000" and colour names such
            // as "Red". Any text it fails to parse is caught and also yields Transparent.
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
        /// Used to determine if either the ExpressionInfo object, or the expression string itself is either null, an empty string, or simple double-quotes.
        /// </summary>
        public static bool IsEmptyExpression(this GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            // GetCornerRounding uses this to decide when a corner falls back to the Default radius
            // expression.
            return expression == null
                || expression == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty)
                || expression == GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("\"\"");
        }
    }
}

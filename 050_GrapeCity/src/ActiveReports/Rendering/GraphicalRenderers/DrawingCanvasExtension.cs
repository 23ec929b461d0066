/*
 * Paints a report item's backdrop, border and shadow on an IDrawingCanvas and builds the pens and
 * brushes for them from an IStyle. Border style text is parsed case-insensitively into an enum,
 * mapped to the private PenStyle, then converted to the canvas's PenStyleEx. Double borders bypass
 * the dash mapping and are drawn as two thin rectangles instead. WithClip brackets drawing with
 * PushState and PopState so that a clip ends with its content.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Drawing Canvas Extension
    /// </summary>
    public static class DrawingCanvasExtension
    {
        /// <summary>
        /// PenStyle Enumeration 
        /// </summary>
        private enum PenStyle
        {
            /// <summary>
            /// None
            /// </summary>
            None,
            /// <summary>
            /// Solid
            /// </summary>
            Solid,
            /// <summary>
            /// Dotted
            /// </summary>
            Dotted,
            /// <summary>
            /// Dashed
            /// </summary>
            Dashed,
            /// <summary>
            /// DashDot
            /// </summary>
            DashDot,
            /// <summary>
            /// DashDotDot
            /// </summary>
            DashDotDot
        }

        #region Public methods

        internal static void RenderBackdrop(this IDrawingCanvas canvas, IStyle style, RectangleF bounds)
        {
            if (canvas == null)
                throw new System.ArgumentNullException(nameof(canvas));
            if (style == null)
                throw new System.ArgumentNullException(nameof(style));

            var backgroundColor = style.BackgroundColor.ToColor();
            // A transparent background color skips the fill; otherwise the brush is built from the
            // whole style and the bounds.
            if (backgroundColor.IsTransparent())
                return;

            using (var brush = canvas.CreateBrush(style, bounds))
            {
                canvas.FillRectangle(brush, bounds);
            }
        }

        internal static void RenderBorder(this IDrawingCanvas canvas, IStyle style, RectangleF bounds)
        {
            if (canvas == null)
                throw new System.ArgumentNullException(nameof(canvas));
            if (style == null)
                throw new System.ArgumentNullException(nameof(style));

            // An unset or None style and a transparent border color both end the method before any
            // pen is created.
            if (GetDefaultBorderStyle(style) == PenStyle.None)
                return;

            if (style.DefaultBorderColor.ToColor().IsTransparent())
                return;

            using (var pen = canvas.CreateBorderPen(style))
            {
                if (IsBorderDouble(style))
                {
                    var innerPath = new PathEx();
                    var outerPath = new PathEx();
                    // For a double border the pen is a third of the border width, and the two
                    // strokes sit one pen width inside and outside bounds. For example, a 30-twip
                    // border gives a 10-twip pen, an inner rectangle 20 narrower and an outer one
                    // 20 wider than bounds.
                    var innerRect = new RectangleF(bounds.X + pen.Width, bounds.Y + pen.Width, bounds.Width - 2 * pen.Width, bounds.Height - 2 * pen.Width);
                    var outerRect = new RectangleF(bounds.X - pen.Width, bounds.Y - pen.Width, bounds.Width + 2 * pen.Width, bounds.Height + 2 * pen.Width);
                    innerPath.AddRectangle(innerRect);
                    // Paths are stroked with a null brush, so nothing is filled.
                    canvas.DrawAndFillPath(pen, null, innerPath);
                    outerPath.AddRectangle(outerRect);
                    canvas.DrawAndFillPath(pen, null, outerPath);
                    return;
                }

                var rectPath = new PathEx();
                rectPath.AddRectangle(bounds);
                canvas.DrawAndFillPath(pen, null, rectPath);
            }
        }

        internal static void RenderShadow(this IDrawingCanvas canvas, IStyle style, RectangleF bounds, double shadowIntensity)
        {
            if (canvas == null)
                throw new System.ArgumentNullException(nameof(canvas));
            if (style == null)
                throw new System.ArgumentNullException(nameof(style));

            // The offset is in twips, the same unit as the border widths; a zero or negative
            // offset means no shadow.
            var shadowOffset = style.ShadowOffset.ToTwips();
            if (shadowOffset <= 0)
                return;

            // shadowIntensity is a percentage turned into an alpha byte, e.g. 50 gives 127 after
            // truncation. The shadow is always black at that alpha, the item's size, and shifted
            // right and down by the offset.
            var transparency = (byte)((shadowIntensity * 255) / 100);
            var shadowColor = Color.FromArgb(transparency, 0, 0, 0);

            using (var shadowBrush = canvas.CreateSolidBrush(shadowColor))
            {
                var shadowRect = new RectangleF(bounds.X + shadowOffset, bounds.Y + shadowOffset, bounds.Width, bounds.Height);
                canvas.FillRectangle(shadowBrush, shadowRect);
            }
        }

        internal static PenEx CreateBorderPen(this IDrawingCanvas canvas, IStyle penStyle)
        {
            // A transparency of 0 is passed, leaving the border color unchanged by this step.
            return canvas.CreateBorderPen(penStyle, 0d);
        }

        internal static PenEx CreateBorderPen(this IDrawingCanvas canvas, IStyle penStyle, double transparency)
        {
            var penColor = penStyle.DefaultBorderColor.ToColor();
            var penWidth = penStyle.DefaultBorderWidth.ToTwips();
            var pen = canvas.CreatePen(penColor.ApplyTransparency(transparency), penWidth);

            // A double border gets a solid pen a third of the border width so RenderBorder can fit
            // two strokes. Other styles keep the full width and take their dash pattern, with None
            // mapping to solid.
            if (IsBorderDouble(penStyle))
                pen.Width = pen.Width / 3;
            else
                pen.DashStyle = Convert(GetDefaultBorderStyle(penStyle));

            return pen;
        }

        private static bool IsBorderDouble(IStyle penStyle)
        {
            // Parses against BorderDrawingStyle2008, ignoring case, while GetDefaultBorderStyle
            // parses against BorderDrawingStyle; a name neither enum defines makes Enum.Parse
            // throw.
            return !string.IsNullOrEmpty(penStyle.DefaultBorderStyle) && ((BorderDrawingStyle2008)System.Enum.Parse(typeof(BorderDrawingStyle2008), penStyle.DefaultBorderStyle, true)) == BorderDrawingStyle2008.Double;
        }

        internal static BrushEx CreateBrush(this IDrawingCanvas canvas, Color color, double transparency)
        {
            return canvas.CreateSolidBrush(color.ApplyTransparency(transparency));
        }

        /// <summary>
        /// CreateBrush
        /// </summary>
        public static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx)
        {
            return canvas.CreateBrush(style, boundRectEx, 0d);
        }

        internal static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx, double transparency)
        {
            // Style brushes are produced by GraphicalUtils; the public overload passes a
            // transparency of 0.
            return GraphicalUtils.CreateBrush(canvas, style, boundRectEx, transparency);
        }

        private static PenStyleEx Convert(PenStyle style)
        {
            switch (style)
            {
                // None shares Solid's result, so a converted pen always has a pattern;
                // RenderBorder itself returns before creating a pen when the style is None.
                case PenStyle.None:
                case PenStyle.Solid:
                    return PenStyleEx.Solid;
                case PenStyle.Dashed:
                    return PenStyleEx.Dash;
                case PenStyle.Dotted:
                    return PenStyleEx.Dot;
                case PenStyle.DashDot:
                    return PenStyleEx.DashDot;
                case PenStyle.DashDotDot:
                    return PenStyleEx.DashDotDot;
                default:
                    throw new System.ArgumentOutOfRangeException("style");
            }
        }

        private static PenStyle GetDefaultBorderStyle(IStyle style)
        {
            // Unset style text means no border; otherwise the text is parsed ignoring case, so
            // "dashed" and "Dashed" both match.
            if (string.IsNullOrEmpty(style.DefaultBorderStyle))
                return PenStyle.None;

            return GetPenStyle((BorderDrawingStyle)System.Enum.Parse(typeof(BorderDrawingStyle), style.DefaultBorderStyle, true));
        }

        private static PenStyle GetPenStyle(BorderDrawingStyle borderStyle)
        {
            // Double, Inset, Outset, Ridge, Groove and WindowsInset all become Solid here, and any
            // value not listed becomes None, which suppresses the border.
            switch (borderStyle)
            {
                case BorderDrawingStyle.DashDot:
                    return PenStyle.DashDot;

                case BorderDrawingStyle.DashDotDot:
                    return PenStyle.DashDotDot;

                case BorderDrawingStyle.Dashed:
                    return PenStyle.Dashed;

                case BorderDrawingStyle.Dotted:
                    return PenStyle.Dotted;

                case BorderDrawingStyle.Double:
                    return PenStyle.Solid;

                case BorderDrawingStyle.Inset:
                    return PenStyle.Solid;

                case BorderDrawingStyle.Outset:
                    return PenStyle.Solid;

                case BorderDrawingStyle.None:
                    return PenStyle.None;

                case BorderDrawingStyle.Ridge:
                    return PenStyle.Solid;

                case BorderDrawingStyle.Solid:
                    return PenStyle.Solid;

                case BorderDrawingStyle.Groove:
                    return PenStyle.Solid;

                case BorderDrawingStyle.WindowsInset:
                    return PenStyle.Solid;

                default:
                    return PenStyle.None;
            }
        }

        internal static PenStyleEx GetDefaultPenStyle(this IStyle style)
        {
            // Unlike GetDefaultBorderStyle, an unset style here yields Solid rather than None.
            if (!string.IsNullOrEmpty(style.DefaultBorderStyle))
                return Convert(GetDefaultBorderStyle(style));

            return PenStyleEx.Solid;
        }

        /// <summary>
        /// Apply clip to the drawing canvas.
        /// </summary>
        /// <param name="canvas">Drawing canvas.</param>
        /// <param name="clipPath">Clip path.</param>
        /// <param name="drawContent">Content to be drawn.</param>
        internal static void WithClip(this IDrawingCanvas canvas, PathEx clipPath, System.Action drawContent)
        {
            // The null check comes first, so a missing canvas fails even when no clip is given.
            canvas = canvas ?? throw new System.ArgumentNullException(nameof(canvas));

            // Without a clip path the content is drawn directly, with no state pushed.
            if (clipPath == null)
            {
                drawContent();
                return;
            }

            // Pushing state saves the current clip so the intersection narrows drawing only inside
            // drawContent. The finally block pops it even if drawing throws, keeping each push
            // paired with a pop.
            canvas.PushState();
            try
            {
                canvas.IntersectClip(clipPath);
                drawContent();
            }
            finally
            {
                canvas.PopState();
            }
        }

        #endregion Public methods
    }
}

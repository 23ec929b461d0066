using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// The extension layer for <see cref="IDrawingCanvas"/> which follows the Single Reponsibility Principle.
    /// </summary>
    public static class DrawingCanvasExtension
    {
        /// <summary>
        /// Renders the backdrop for an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <param name="boundRectEx">The bounding rectangle.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        internal static void RenderBackdrop(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx)
        {
            if (canvas == null)
                throw new ArgumentNullException(nameof(canvas));
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            // A transparent background draws nothing and skips creating the brush.
            if (style.BackgroundColor.ToColor().IsTransparent()) return;
            using (var brush = CreateBrush(canvas, style, boundRectEx))
            {
                canvas.FillRectangle(brush, boundRectEx);
            }
        }

        /// <summary>
        /// Renders the border for an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <param name="boundRectEx">The bounding rectangle.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        internal static void RenderBorder(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx)
        {
            if (canvas == null)
                throw new ArgumentNullException(nameof(canvas));
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            // A border is drawn only when it has a visible style and a non-transparent color.
            if (style.GetDefaultBorderStyle() == PenStyle.None)
                return;
            if (style.DefaultBorderColor.ToColor().IsTransparent())
                return;
            // For a double border this pen is already a third of the style width.
            using (var pen = CreateBorderPen(canvas, style))
            {
                // Double borders draw two strokes, one pen width inside and one pen width outside
                // the bounds. For a 30 twip border the pen is 10 wide, so the inner rectangle is
                // inset by 10 on every side and the outer one is expanded by 10.
                if (IsBorderDouble(style))
                {
                    var path = new PathEx();
                    var path2 = new PathEx();
                    var rectangle = new RectangleF(
                        boundRectEx.X + pen.Width,
                        boundRectEx.Y + pen.Width,
                        boundRectEx.Width - 2 * pen.Width,
                        boundRectEx.Height - 2 * pen.Width);
                    var rectangle2 = new RectangleF(
                        boundRectEx.X - pen.Width,
                        boundRectEx.Y - pen.Width,
                        boundRectEx.Width + 2 * pen.Width,
                        boundRectEx.Height + 2 * pen.Width);
                    path.AddRectangle(rectangle);
                    canvas.DrawAndFillPath(pen, null, path);
                    path2.AddRectangle(rectangle2);
                    canvas.DrawAndFillPath(pen, null, path2);
                    // The return keeps the single-stroke rectangle below from also being drawn
                    // over a double border.
                    return;
                }
                var path3 = new PathEx();
                path3.AddRectangle(boundRectEx);
                canvas.DrawAndFillPath(pen, null, path3);
            }
        }

        /// <summary>
        /// Renders the shadow for an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <param name="boundRectEx">The bounding rectangle.</param>
        /// <param name="opacity">The opacity.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        internal static void RenderShadow(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx, double opacity)
        {
            if (canvas == null)
                throw new ArgumentNullException(nameof(canvas));
            if (style == null)
                throw new ArgumentNullException(nameof(style));
            float offset = style.ShadowOffset.ToTwips();
            // A zero or negative offset draws no shadow.
            if (offset <= 0)
                return;
            // Opacity is a percentage from 0 to 100, so 50 gives alpha 127. Values above 100
            // overflow the byte cast.
            Color color = Color.FromArgb((byte)(opacity * 255 / 100), 0, 0, 0);
            using (var brush = canvas.CreateSolidBrush(color))
            {
                // The shadow keeps the area's size and shifts right and down by the same offset.
                var rectangle = new RectangleF(boundRectEx.X + offset, boundRectEx.Y + offset, boundRectEx.Width, boundRectEx.Height);
                canvas.FillRectangle(brush, rectangle);
            }
        }

        /// <summary>
        /// Creates a pen which can be used to draw the border of an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <returns>The <see cref="PenEx"/> instance.</returns>
        /// /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        internal static PenEx CreateBorderPen(this IDrawingCanvas canvas, IStyle style)
        {
            return CreateBorderPen(canvas, style, 0);
        }

        /// <summary>
        /// Creates a pen which can be used to draw the border of an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <param name="alphaPercent">The show opacity in percent, 0 - 100.</param>
        /// <returns>The <see cref="PenEx"/> instance.</returns>
        /// /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        internal static PenEx CreateBorderPen(this IDrawingCanvas canvas, IStyle style, double alphaPercent)
        {
            var color = style.DefaultBorderColor.ToColor();
            float width = style.DefaultBorderWidth.ToTwips();
            var pen = canvas.CreatePen(color.ApplyTransparency(alphaPercent), width);
            if (IsBorderDouble(style))
            {
                // A third of the width per stroke, so a double border of two strokes with a gap
                // between them fills the full border width.
                pen.Width /= 3;
            }
            else
            {
                // The dash style is applied only to single-line borders; double borders always
                // stay solid.
                pen.DashStyle = Convert(style.GetDefaultBorderStyle());
            }

            return pen;
        }

        private static bool IsBorderDouble(IStyle style)
        {
            // The parse is case-insensitive, and a style name that BorderDrawingStyle2008 does not
            // define throws.
            return !string.IsNullOrEmpty(style.DefaultBorderStyle) &&
                   (GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle)Enum.Parse(typeof(GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle), style.DefaultBorderStyle, true) == GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle.Double;
        }

        /// <summary>
        /// Creates a brush which can be used to fill an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="color">The color.</param>
        /// <param name="alphaPercent">The show opacity in percent, 0 - 100.</param>
        /// <returns>The <see cref="BrushEx"/> instance.</returns>
        /// /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />.
        /// </exception>
        internal static BrushEx CreateBrush(this IDrawingCanvas canvas, Color color, double alphaPercent)
        {
            return canvas.CreateSolidBrush(color.ApplyTransparency(alphaPercent));
        }

        /// <summary>
        /// Creates a brush which can be used to fill an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <param name="boundRectEx">The bounding rectangle.</param>
        /// <returns>The <see cref="BrushEx"/> instance.</returns>
        /// /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        public static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx)
        {
            return canvas.CreateBrush(style, boundRectEx, 0);
        }

        /// <summary>
        /// Creates a brush which can be used to fill an area.
        /// </summary>
        /// <param name="canvas">The drawing canvas.</param>
        /// <param name="style">The style.</param>
        /// <param name="boundRectEx">The bounding rectangle.</param>
        /// <param name="alphaPercent">The show opacity in percent, 0 - 100.</param>
        /// <returns>The <see cref="BrushEx"/> instance.</returns>
        /// /// <exception cref="System.ArgumentNullException">
        /// <paramref name="canvas"/> is <see langword="null" />
        /// or
        /// <paramref name="style"/> is <see langword="null" />.
        /// </exception>
        internal static BrushEx CreateBrush(this IDrawingCanvas canvas, IStyle style, RectangleF boundRectEx, double alphaPercent)
        {
            return RenderHelpers2.CreateBrush(canvas, style, boundRectEx, alphaPercent);
        }

        private static PenStyleEx Convert(PenStyle style)
        {
            switch (style)
            {
                // None maps to Solid here because callers return before drawing when the style is
                // None.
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
                    throw new ArgumentOutOfRangeException(nameof(style));
            }
        }

        private static PenStyle GetDefaultBorderStyle(this IStyle style)
        {
            if (string.IsNullOrEmpty(style.DefaultBorderStyle))
                return PenStyle.None;
            // Every 3D and double style maps to a solid pen. A name that BorderDrawingStyle does
            // not define throws.
            return GetPenStyle((BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle), style.DefaultBorderStyle, true));
        }

        private static PenStyle GetPenStyle(BorderDrawingStyle borderStyle)
        {
            switch (borderStyle)
            {
                case BorderDrawingStyle.DashDot: return PenStyle.DashDot;
                case BorderDrawingStyle.DashDotDot: return PenStyle.DashDotDot;
                case BorderDrawingStyle.Dashed: return PenStyle.Dashed;
                case BorderDrawingStyle.Dotted: return PenStyle.Dotted;
                case BorderDrawingStyle.Double: return PenStyle.Solid;
                case BorderDrawingStyle.Groove: return PenStyle.Solid;
                case BorderDrawingStyle.Inset: return PenStyle.Solid;
                case BorderDrawingStyle.None: return PenStyle.None;
                case BorderDrawingStyle.Outset: return PenStyle.Solid;
                case BorderDrawingStyle.Ridge: return PenStyle.Solid;
                case BorderDrawingStyle.Solid: return PenStyle.Solid;
                case BorderDrawingStyle.WindowInset: return PenStyle.Solid;
                default:
                    return PenStyle.None;
            }
        }

        internal static PenStyleEx GetDefaultPenStyle(this IStyle style)
        {
            if (!string.IsNullOrEmpty(style.DefaultBorderStyle))
            {
                // This goes through GetDefaultBorderStyle, so names such as Double or Groove
                // map to a solid pen.
                return Convert(style.GetDefaultBorderStyle());
            }

            return PenStyleEx.Solid;
        }

        /// <summary>
        /// Provides a helper method to run an action with a clip.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="clip">Teh clip; can be null which means no clip.</param>
        /// <param name="action">The action.</param>
        /// <exception cref="ArgumentNullException"><paramref name="canvas"/> is null.</exception>
        internal static void WithClip(this IDrawingCanvas canvas, PathEx clip, Action action)
        {
            canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            // A null clip runs the action without saving or restoring the canvas state.
            if (clip == null)
            {
                action();
                return;
            }
            // The state is saved before the clip is intersected, so PopState in the finally block
            // restores the prior clip even when the action throws.
            canvas.PushState();
            try
            {
                canvas.IntersectClip(clip);
                action();
            }
            finally
            {
                canvas.PopState();
            }
        }

        /// <summary>
        /// This enum covers only pen dash patterns; richer border styles are collapsed into it by
        /// GetPenStyle.
        /// </summary>
        private enum PenStyle
        {
            None = 0,
            Solid = 1,
            Dotted = 2,
            Dashed = 3,
            DashDot = 4,
            DashDotDot = 5,
        }
    }
}

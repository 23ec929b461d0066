/*
 * Measures and draws a map title as a map component. Measure returns the space the text needs,
 * widening it to the rotated bounding box when the title has an angle and stretching it to the
 * full constraint along a docked edge. Render draws, inside an interactive-area scope, the shadow,
 * backdrop, text and border in that order, so the border sits on top of the text. DrawText either
 * temporarily rotates the canvas or draws straight into the bounds, and both paths draw an
 * optional offset text shadow first.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class MapTitleRenderer : IMapComponent
    {
        /// <summary>
        /// Supplies the text, style, position, angle and shadow settings, which are read on every
        /// call rather than cached.
        /// </summary>
        private readonly IMapTitle title;

        public MapTitleRenderer(IMapTitle title)
        {
            // A null title is rejected here, so later members read it without checks.
            if (title == null)
                throw new ArgumentNullException(nameof(title));
            this.title = title;
        }

        private IStyle Style => this.title.Style;

        private string Text => this.title.Text;

        /// <summary>
        /// True for the left and right positions, where the title runs along a vertical side.
        /// </summary>
        private bool IsVerticalPosition
        {
            get
            {
                switch (this.title.Position)
                {
                    case MapPosition.LeftBottom:
                    case MapPosition.LeftCenter:
                    case MapPosition.LeftTop:
                    case MapPosition.RightBottom:
                    case MapPosition.RightCenter:
                    case MapPosition.RightTop:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
        {
            // Null or empty text takes no space, even when docked.
            if (string.IsNullOrEmpty(this.Text))
                return new SizeF(0, 0);
            var metrics = TextMeasurementExtensions.MeasureString(this.Style, tm, this.Text);
            var width = metrics.Width;
            var height = metrics.Height;

            // An angle within 0.1 degrees of zero is treated as unrotated.
            if (Math.Abs(this.title.Angle - 0) > 0.1f)
            {
                // Example: text 100 by 20 at 90 degrees gives theta -pi/2, so the box becomes 20
                // wide and 100 high.
                var theta = -this.ResolveAngle(this.title.Angle)*Math.PI/180.0;
                var newHeight = Math.Abs(width*Math.Sin(theta)) + Math.Abs(height*Math.Cos(theta));
                var newWidth = Math.Abs(width*Math.Cos(theta)) + Math.Abs(height*Math.Sin(theta));

                height = (float)newHeight;
                width = (float)newWidth;
            }

            // A docked title on a top or bottom edge spans the full available width; on a left or
            // right edge it spans the full available height.
            if (LegendDocking.IsDocked(this.title))
            {
                if (!this.IsVerticalPosition)
                    return new SizeF(constraints.Width, height);
                return new SizeF(width, constraints.Height);
            }

            return new SizeF(width, height);
        }

        public void Render(IMapRenderDevice device, RectangleF bounds)
        {
            var canvas = device.Canvas;
            using (device.TrackInteractiveArea(this.title, this.title.ResolveElementAction().IsActionEmpty(), bounds))
            {
                canvas.RenderShadow(this.Style, bounds, this.title.ShadowIntensity);
                canvas.RenderBackdrop(this.Style, bounds);
                // Measurement is deferred to a delegate so only the angled path measures, and
                // without a text metrics provider it yields an empty size.
                Func<SizeF> measureFunc = () =>
                {
                    var tp = device.TextMetricsProvider;
                    return tp != null ? TextMeasurementExtensions.MeasureString(this.Style, tp, this.Text) : SizeF.Empty;
                };
                this.DrawText(canvas, bounds, measureFunc);
                canvas.RenderBorder(this.Style, bounds);
            }
        }

        private void DrawText(
            IDrawingCanvas canvas,
            RectangleF bounds,
            Func<SizeF> measureString)
        {
            using (var brush = canvas.CreateSolidBrush(this.Style.Color.ToColor()))
            {
                var fi = TextMeasurementExtensions.CreateFontInfo(this.Style);
                // The alignment helpers below parse the style strings case-insensitively and throw
                // for values that name no known member.
                var sf = new StringFormatEx
                {
                    Alignment = ToStringAlignment(this.title.Style.TextAlign),
                    LineAlignment = ToLineAlignment(this.title.Style.VerticalAlign),
                    WrapMode = Converters.WrapModeFromString(this.Style.WrapMode)
                };

                if (Math.Abs(this.title.Angle - 0) > 0.1f)
                {
                    try
                    {
                        // State is pushed so that PopState in finally undoes the rotation,
                        // including on the early return.
                        canvas.PushState();

                        var textMetrics = measureString();
                        // The matrix is built from the original bounds before they are shrunk to
                        // the measured text size below.
                        var mat = GraphicalUtils.GetTransformForAngledText(
                            (float) -this.ResolveAngle(this.title.Angle),
                            sf.Alignment,
                            sf.LineAlignment,
                            new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height),
                            textMetrics, this.IsVerticalPosition);

                        // bounds is a local copy of the struct, so shrinking it does not affect
                        // the caller's rectangle.
                        bounds.Width = textMetrics.Width;
                        bounds.Height = textMetrics.Height;

                        this.DrawTextShadow(canvas, fi, bounds, sf);

                        // The rotation is combined with the canvas's existing transform rather
                        // than replacing it.
                        canvas.Transform = mat*canvas.Transform;

                        canvas.DrawString(this.Text, fi, brush, bounds, sf);
                        // Returning here skips the unrotated drawing below.
                        return;
                    }
                    finally
                    {
                        canvas.PopState();
                    }
                }

                this.DrawTextShadow(canvas, fi, bounds, sf);
                canvas.DrawString(this.Text, fi, brush, bounds, sf);
            }
        }

        private void DrawTextShadow(
            IDrawingCanvas canvas,
            FontInfo fi,
            RectangleF rect,
            StringFormatEx sf)
        {
            // A non-positive offset means no shadow is drawn.
            var offset = this.title.TextShadowOffset.ToTwips();
            if (offset <= 0)
                return;

            // Alpha scales the intensity percent to 0-255: intensity 50 gives 127.5, which
            // truncates to 127, on a black shadow colour.
            var shadowColor = System.Drawing.Color.FromArgb(
                (byte)(this.title.ShadowIntensity*255/100d), 0, 0, 0);
            using (var brush = canvas.CreateSolidBrush(shadowColor))
            {
                // rect is a copy, so the diagonal shift moves only the shadow and not the main
                // text drawn afterwards.
                rect.Offset(offset, offset);
                canvas.DrawString(this.Text, fi, brush, rect, sf);
            }
        }

        /// <summary>
        /// A NaN angle falls back to the default for the title's position.
        /// </summary>
        private double ResolveAngle(double value)
        {
            if (!double.IsNaN(value))
                return value;
            return GetDefaultAngle(this.title.Position);
        }

        /// <summary>
        /// Top and bottom positions use 0, left positions 270 and right positions 90; any other
        /// position throws.
        /// </summary>
        private static double GetDefaultAngle(MapPosition position)
        {
            switch (position)
            {
                case MapPosition.TopCenter:
                case MapPosition.TopLeft:
                case MapPosition.TopRight:
                case MapPosition.BottomRight:
                case MapPosition.BottomCenter:
                case MapPosition.BottomLeft:
                    return 0;
                case MapPosition.LeftTop:
                case MapPosition.LeftCenter:
                case MapPosition.LeftBottom:
                    return 270;
                case MapPosition.RightTop:
                case MapPosition.RightCenter:
                case MapPosition.RightBottom:
                    return 90;
                default:
                    throw new ArgumentOutOfRangeException(nameof(position));
            }
        }

        /// <summary>
        /// Lists the accepted TextAlign strings; General and Justify fall back to centred
        /// alignment.
        /// </summary>
        private enum TextAlign
        {
            Left,
            Center,
            Right,
            General,
            Justify
        }

        /// <summary>
        /// Lists the accepted VerticalAlign strings.
        /// </summary>
        private enum LineAlign
        {
            Top,
            Middle,
            Bottom
        }

        /// <summary>
        /// Left maps to Near and Right to Far, while every other member maps to Center; a string
        /// that names no member makes Enum.Parse throw.
        /// </summary>
        private static StringAlignmentEx ToStringAlignment(string value)
        {
            var align = (TextAlign)Enum.Parse(typeof(TextAlign), value, true);
            switch (align)
            {
                case TextAlign.Left:
                    return StringAlignmentEx.Near;
                case TextAlign.Right:
                    return StringAlignmentEx.Far;
                default:
                    return StringAlignmentEx.Center;
            }
        }

        /// <summary>
        /// Top maps to Near, Bottom to Far and Middle to Center.
        /// </summary>
        private static StringLineAlignmentEx ToLineAlignment(string value)
        {
            var align = (LineAlign)Enum.Parse(typeof(LineAlign), value, true);
            switch (align)
            {
                case LineAlign.Top:
                    return StringLineAlignmentEx.Near;
                case LineAlign.Bottom:
                    return StringLineAlignmentEx.Far;
                default:
                    return StringLineAlignmentEx.Center;
            }
        }
    }
}

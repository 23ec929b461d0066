/*
 * Paints a chart report item on the designer surface from a cached bitmap instead of rendering the
 * chart on every paint. Each ordinary paint draws the cached bitmap stretched into the current
 * bounds and restarts a 100 ms timer; when the timer fires, the chart is rendered again at the
 * latest bounds. That render invalidates the glyph, and the repaint it causes is marked so that it
 * does not restart the timer. Rendering works in twips: the bitmap's Graphics is scaled by the
 * designer's scaling factor, the chart background and gradient are filled, and the chart renderer
 * returns a model that is handed back to the designer. Any failure is drawn as an error message
 * instead of the chart.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class ChartBodyGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph, IImageGlyph, IDisposable
    {
        private readonly DvChartDesigner _designer;
        private readonly Behavior.Behavior _behavior;
        private readonly Timer _debounceTimer;
        /// <summary>
        /// Bounds captured at the last ordinary paint; the timer renders at this size and the
        /// finished render invalidates this area.
        /// </summary>
        private Rectangle _pendingBounds;
        /// <summary>
        /// Chart captured at the last ordinary paint; a timer render uses it, and falls back to the
        /// designer's current chart while it is null.
        /// </summary>
        private IChart _pendingChart;
        private Bitmap _renderedBitmap;
        /// <summary>
        /// Set by RenderChart and cleared by the next Render, so the paint caused by a render's own
        /// invalidation does not schedule yet another render.
        /// </summary>
        private bool _differedUpdate;

        /// <summary>
        /// Fills the bitmap when the chart's own background color is transparent; if this is null
        /// as well, no solid fill is drawn.
        /// </summary>
        internal Color? BackgroundFallbackColor { get; set; }

        public ChartBodyGlyph(DvChartDesigner designer)
            : base(designer.BehaviorService, designer, null)
        {
            _designer = designer;
            _behavior = designer.Behavior;

            // Restarted on every ordinary paint, so a burst of paints (for example, during a
            // resize) produces a single render 100 ms after the last one.
            _debounceTimer = new Timer { Interval = 100 };
            _debounceTimer.Tick += (sender, e) =>
            {
                _debounceTimer.Stop();
                RenderChart(_pendingBounds);
            };
        }

        public override Behavior.Behavior Behavior => _behavior;

        internal override object GetObjectAtPoint(Point point)
        {
            // Any hit test on the chart body resets the designer's selected item to the chart
            // component itself before the base lookup runs.
            this._designer.SelectedItem = this._designer.Component;
            return base.GetObjectAtPoint(point);
        }

        public override void Paint(PaintEventArgs pe)
        {
            Paint(pe, null);
        }

        public void Paint(PaintEventArgs pe, ColorMatrix colorMatrix)
        {
            if (!PaintSelectionOnly(pe))
            {
                Graphics g = pe.Graphics;
                // Saving and restoring the state keeps transforms or clipping set during chart
                // drawing from affecting the selection and borders painted afterwards.
                GraphicsState state = g.Save();
                try
                {
                    Render(g, colorMatrix);
                }
                catch (Exception ex)
                {
                    RenderException(pe.Graphics, Bounds, ex);
                }
                finally
                {
                    g.Restore(state);
                }
            }
            RenderSelectionAndBorders(pe, colorMatrix);
        }

        /// <summary>
        /// plot Exception at the top left of a given rectangle.
        /// </summary>
        private static void RenderException(Graphics graphics, RectangleF bounds, Exception ex)
        {
            // Clears the area to white, insets it by 2 units on each side, and writes the
            // formatted exception message in an 8-point sans-serif font.
            using var font = new Font(FontFamily.GenericSansSerif.Name, 8);
            graphics.FillRectangle(System.Drawing.Brushes.White, bounds);
            bounds.Inflate(-2, -2);
            graphics.DrawString(string.Format(CommonResources.ChartInternalError, ex.Message), font, System.Drawing.Brushes.Black, bounds);
        }

        public override Guid UIContext => CommandGroupIds.DvChartUIContext;

        private void Render(Graphics graphics, ColorMatrix colorMatrix)
        {
            // The first paint renders synchronously; that call sets _differedUpdate, so this same
            // paint does not also start the timer.
            if (_renderedBitmap == null)
                RenderChart(Bounds);

            var imageAttributes = new ImageAttributes();
            if (colorMatrix != null)
            {
                imageAttributes.SetColorMatrix(
                    colorMatrix,
                    ColorMatrixFlag.Default,
                    ColorAdjustType.Bitmap);
            }

            // The whole cached bitmap is stretched into the current Bounds, so after a resize the
            // old image is shown scaled until the timer render replaces it.
            graphics.DrawImage(_renderedBitmap, Bounds, 0, 0, _renderedBitmap.Width, _renderedBitmap.Height, GraphicsUnit.Pixel, imageAttributes);

            if (!_differedUpdate)
            {
                _pendingBounds = Bounds;
                _pendingChart = _designer.DesignTimeChart;

                // Stop followed by Start resets the countdown to the full 100 ms.
                _debounceTimer.Stop();
                _debounceTimer.Start();
            }

            _differedUpdate = false;
        }

        private void RenderChart(Rectangle bounds)
        {
            // Bounds under 16 pixels on either side are not rendered, and whatever bitmap was
            // cached before is kept.
            if (bounds.IsEmpty || bounds.Width < 16 || bounds.Height < 16)
                return;
            try
            {
                _differedUpdate = true;

                var (renderedBitmap, model) = RenderChartToBitmap(bounds, _pendingChart ?? _designer.DesignTimeChart);

                // The previous bitmap is released only after the new one has been produced.
                _renderedBitmap?.Dispose();
                _renderedBitmap = renderedBitmap;
                _designer.SetModel(model);

                _designer.BehaviorService.Invalidate(_pendingBounds);
            }
            catch (Exception ex)
            {
                // A failed render is cached as a bitmap showing the error, so later paints draw
                // the message instead of retrying on every paint.
                _renderedBitmap = RenderException(bounds, ex);
                _designer.BehaviorService.Invalidate(_pendingBounds);
            }
        }

        private Bitmap RenderException(Rectangle bounds, Exception ex)
        {
            // Sets up the same pixel-size bitmap and twips coordinate space as the chart render,
            // so the error text fills the area the chart would have used.
            Bitmap renderedBitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
            Graphics gr = Graphics.FromImage(renderedBitmap);
            float rendererScaleFactor = _designer.ConversionService.ScalingFactor;
            gr.ScaleTransform(rendererScaleFactor, rendererScaleFactor);
            gr.TwipsUnit();
            float twipsPerPx = (1440f / gr.DpiX);
            float twipsPerPy = (1440f / gr.DpiY);
            bounds.X = 0;
            bounds.Y = 0;
            bounds.Width = (int) ((bounds.Width * twipsPerPx) / rendererScaleFactor);
            bounds.Height = (int) ((bounds.Height * twipsPerPy) / rendererScaleFactor);
            RenderException(gr, bounds, ex);
            return renderedBitmap;
        }

        /// <summary>
        /// Instance overload that takes the text metrics, fonts, scaling factor and fallback
        /// background from the designer and from this glyph.
        /// </summary>
        internal (Bitmap engineRenderedImage, ChartModel chartModel) RenderChartToBitmap(Rectangle bounds, IChart chart)
            => RenderChartToBitmap(chart, bounds, _designer.MetricsProvider, _designer.FontsFactory, _designer.ConversionService.ScalingFactor, BackgroundFallbackColor);

        internal static (Bitmap engineRenderedImage, ChartModel chartModel) RenderChartToBitmap(IChart chart, Rectangle bounds, ITextMetricsProvider metricsProvider, IFontsFactory fontsFactory, float scaleFactor, Color? backgroundFallbackColor = null)
        {
            // A null chart is turned into an exception, which RenderChart's handler then shows as
            // the error bitmap.
            if (chart == null)
                throw new NullReferenceException("Chart is null (likely its not implemented something)");
            Bitmap renderedBitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
            try
            {
            using Graphics gr = Graphics.FromImage(renderedBitmap);
            gr.ScaleTransform(scaleFactor, scaleFactor);
            gr.TwipsUnit();
            // Line breaking and TrueType font hinting come from the global configuration, so the
            // designer lays out text with the same settings.
            IConfigurationManager configurationManager = GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null);
            var drawingCanvas = GraphicsCanvasFactory.Create(gr, fontsFactory, new GraphicsCanvasFactory.CanvasSettings { LineBreaking = configurationManager.GetLineBreaking(), FontHinting = configurationManager.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.Default });
            // Converts the pixel bounds into twips, divided by the scale transform. At 96 DPI,
            // twipsPerPx is 15, so a 200-pixel width becomes 3000 twips at scale 1, or 1500 at
            // scale 2, which the 2x transform maps back onto all 200 pixels.
            float twipsPerPx = (1440f / gr.DpiX);
            float twipsPerPy = (1440f / gr.DpiY);
            bounds.X = 0;
            bounds.Y = 0;
            bounds.Width = (int) ((bounds.Width * twipsPerPx) / scaleFactor);
            bounds.Height = (int) ((bounds.Height * twipsPerPy) / scaleFactor);

            Color background = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToColor(chart.Style.BackgroundColor);
            // A transparent chart background switches to BackgroundFallbackColor, but the gradient
            // below still starts from the chart's own background color.
            Color? backgroundColor = background.IsTransparent() ? (Color?)backgroundFallbackColor : background;
            if (backgroundColor != null)
            {
                BrushEx backgroundBrush = drawingCanvas.CreateSolidBrush(backgroundColor.Value);
                drawingCanvas.FillRectangle(backgroundBrush, bounds);
            }
            var gradientColor = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToColor(chart.Style.BackgroundGradientEndColor);
            // Enum.Parse throws on a name that GradientType does not define; the catch below then
            // disposes the bitmap and rethrows.
            var gradientType =
                (GradientType) Enum.Parse(typeof(GradientType), chart.Style.BackgroundGradientType);
            using (var brush = CreateGradientBrush(drawingCanvas, gradientType, background, gradientColor,
                bounds))
            {
                drawingCanvas.FillRectangle(brush, bounds);
            }
            var textLayoutService = new TextLayoutService(chart.Style.Language);
            // The chart is drawn into the twips rectangle whose origin was moved to 0,0; the model
            // it returns is what RenderChart passes to the designer.
            var model = ChartRenderer.Render(chart, metricsProvider, drawingCanvas, null,
                new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), textLayoutService);
            return (renderedBitmap, model);
            }
            catch
            {
                // The bitmap is disposed only on failure; on success the caller owns it.
                renderedBitmap.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Disposing the timer stops any pending Tick, so no render runs after the cached
            // bitmap is released.
            _debounceTimer?.Dispose();
            _renderedBitmap?.Dispose();
        }

        public static BrushEx CreateGradientBrush(IDrawingCanvas canvas, GradientType gradientType, Color fillColor, Color gradientEndColor, RectangleF boundRect)
        {
            // A zero width or height would give a degenerate gradient, so a solid fill is returned
            // instead.
            if (boundRect.Width == 0 || boundRect.Height == 0)
            {
                return canvas.CreateSolidBrush(fillColor);
            }
            BlendEx linearGradientBlendEx = null;
            if (gradientType == GradientType.LeftRightCenter ||
                gradientType == GradientType.TopBottomCenter)
            {
                // Factors 0, 1, 0 at positions 0, 0.5 and 1 make the end color peak at the middle
                // and fade back to the fill color at both edges.
                linearGradientBlendEx = new BlendEx
                {
                    Positions = new[] { 0.0f, 0.5f, 1.0f },
                    Factors = new[] { 0f, 1f, 0f }
                };
            }
            switch (gradientType)
            {
                case GradientType.None: return canvas.CreateSolidBrush(fillColor);
                case GradientType.LeftRight:
                    return canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top),
                        new PointF(boundRect.Right, boundRect.Top), fillColor, gradientEndColor, null);
                case GradientType.LeftRightCenter:
                    return canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top),
                        new PointF(boundRect.Right, boundRect.Top), fillColor, gradientEndColor, linearGradientBlendEx);
                case GradientType.TopBottom:
                    return canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top),
                        new PointF(boundRect.Left, boundRect.Bottom), fillColor, gradientEndColor, null);
                case GradientType.TopBottomCenter:
                    return canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top),
                        new PointF(boundRect.Left, boundRect.Bottom), fillColor, gradientEndColor, linearGradientBlendEx);
                case GradientType.DiagonalLeft:
                    return canvas.CreateLinearGradientBrush(new PointF(boundRect.Left, boundRect.Top),
                        new PointF(boundRect.Right, boundRect.Bottom), fillColor, gradientEndColor, null);
                case GradientType.DiagonalRight:
                    return canvas.CreateLinearGradientBrush(new PointF(boundRect.Right, boundRect.Top),
                        new PointF(boundRect.Left, boundRect.Bottom), fillColor, gradientEndColor, null);
                case GradientType.Center:
                {
                    // The value is (√2−1)/2 ≈ 0.2071. Inflating by that fraction on each side
                    // scales the rectangle by √2, so the ellipse passes through the corners: a
                    // 100×100 area gets radii of about 70.7, half its diagonal.
                    var val = (float) ((Math.Sqrt(2) - 1) / 2);
                    var radialRect = RectangleF.Inflate(boundRect, boundRect.Width * val, boundRect.Height * val);
                    var center = new PointF(radialRect.X + radialRect.Width / 2, radialRect.Y + radialRect.Height / 2);
                    return canvas.CreateRadialGradientBrush(center, Math.Abs(radialRect.Width / 2),
                        Math.Abs(radialRect.Height / 2), fillColor, gradientEndColor);
                }
                // Any gradient type not handled above falls back to a solid fill.
                default:
                {
                    return canvas.CreateSolidBrush(fillColor);
                }
            }
        }
    }
}

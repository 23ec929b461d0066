/*
 * Draws the chart control's body in the designer from a cached bitmap, and refreshes that bitmap
 * only after a debounce delay. Paint saves the graphics state and calls Render. If rendering
 * throws, it draws the exception text instead, and in either case it then draws selection and
 * borders. Render draws the cached bitmap stretched to Bounds, optionally through a color matrix.
 * On a normal paint it records the current bounds and chart and restarts the timer. When the timer
 * ticks, RenderChart builds a new bitmap and model, passes the model to the designer and
 * invalidates the recorded area. The paint that follows has _differedUpdate set, so it does not
 * restart the timer again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Rendering.Tools;
using GradientType = GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType;
using IChart = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart;
using ChartModel = GrapeCity.ActiveReports.Rendering.Components.DV.ChartModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed partial class ChartBodyGlyph : ControlBodyGlyph, IImageGlyph, IDisposable
    {
        public override Behavior.Behavior Behavior => _behavior;

        /// <summary>
        /// Any hit on the chart body first makes the whole chart component the designer's selected
        /// item, then falls back to the base lookup.
        /// </summary>
        internal override object GetObjectAtPoint(Point p)
        {
            _designer.SelectedItem = _designer.Component;
            return base.GetObjectAtPoint(p);
        }

        public override void Paint(PaintEventArgs e)
        {
            Paint(e, null);
        }

        /// <summary>
        /// The optional color matrix is applied only to the chart bitmap; it is also passed on to
        /// the selection and border drawing.
        /// </summary>
        public void Paint(PaintEventArgs e, ColorMatrix? transform)
        {
            // When only the selection needs painting, the body is skipped, but selection and
            // borders are still drawn below.
            if (!PaintSelectionOnly(e))
            {
                // The state is restored in finally, so any transform or clip changed during
                // rendering or error drawing does not carry into the selection painting.
                var state = e.Graphics.Save();
                try
                {
                    Render(e.Graphics, transform);
                }
                catch (Exception ex)
                {
                    RenderException(e.Graphics, Bounds, ex);
                }
                finally
                {
                    e.Graphics.Restore(state);
                }
            }
            RenderSelectionAndBorders(e, transform);
        }

        /// <summary>
        /// Fills the area white, insets it by 2 units of the current page unit, and writes the
        /// formatted error message inside.
        /// </summary>
        private static void RenderException(Graphics graphics, RectangleF bounds, Exception ex)
        {
            using (var font = new Font(FontFamily.GenericSansSerif.Name, 8))
            {
                graphics.FillRectangle(Brushes.White, bounds);
                bounds.Inflate(-2, -2);
                graphics.DrawString(string.Format(CommonResources.ChartInternalError, ex.Message), font, Brushes.Black, bounds);
            }
        }

        public override Guid UIContext => DesignUIContexts.DvChartUIContext;

        private void Render(Graphics g, ColorMatrix? transform)
        {
            // The very first paint renders synchronously so there is something to show. Later
            // paints reuse the cached bitmap until the timer fires.
            if (_renderedBitmap == null)
                RenderChart(Bounds);
            var attributes = new ImageAttributes();
            if (transform != null)
                attributes.SetColorMatrix(transform, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            // The whole bitmap, in pixels, is stretched into Bounds. While the control is resized,
            // the old image is scaled until a deferred render replaces it.
            g.DrawImage(_renderedBitmap, Bounds, 0, 0, _renderedBitmap.Width, _renderedBitmap.Height, GraphicsUnit.Pixel, attributes);
            // The flag is true when this paint comes from RenderChart's own invalidate, including
            // the first synchronous render. Skipping the restart keeps a render from causing
            // endless repaint and rerender cycles.
            if (!_differedUpdate)
            {
                _pendingBounds = Bounds;
                _pendingChart = _designer.DesignTimeChart;
                // Stop followed by Start resets the interval, so a burst of paints produces a
                // single rerender after the last one.
                _debounceTimer.Stop();
                _debounceTimer.Start();
            }
            _differedUpdate = false;
        }

        private void RenderChart(Rectangle bounds)
        {
            try
            {
                // Set before rendering so the paint caused by the invalidate below is recognised
                // as a deferred update.
                _differedUpdate = true;
                // Uses the chart snapshot recorded by Render if there is one, otherwise the
                // designer's current chart, as on the first render.
                var (bmp, model) = RenderChartToBitmap(bounds, _pendingChart ?? _designer.DesignTimeChart);
                // The previous bitmap is disposed only after the new one has been produced.
                _renderedBitmap?.Dispose();
                _renderedBitmap = bmp;
                _designer.SetModel(model);
                _designer.BehaviorService.Invalidate(_pendingBounds);
            }
            catch (Exception ex)
            {
                // On failure the cache becomes an error bitmap, and that same image is shown until
                // the next successful render.
                _renderedBitmap = RenderException(bounds, ex);
                _designer.BehaviorService.Invalidate(_pendingBounds);
            }
        }

        /// <summary>
        /// Builds the error image with the same scaling and twips setup as a chart render, so the
        /// message fits the same coordinate space.
        /// </summary>
        private Bitmap RenderException(Rectangle bounds, Exception ex)
        {
            var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
            var g = Graphics.FromImage(bmp);
            var scaling = _designer.ConversionService.ScalingFactor;
            g.ScaleTransform(scaling, scaling);
            g.TwipsUnit();
            // There are 1440 twips per inch, so dividing by DPI gives twips per pixel. At 96 DPI
            // xx is 15: a 200-pixel width becomes 3000 twips at scaling 1, and 1500 at scaling 2,
            // because ScaleTransform already doubles everything.
            const int th = 1440;
            var xx = th / g.DpiX;
            var yy = th / g.DpiY;
            bounds.X = 0;
            bounds.Y = 0;
            bounds.Width = (int)(bounds.Width * xx / scaling);
            bounds.Height = (int)(bounds.Height * yy / scaling);
            RenderException(g, bounds, ex);
            return bmp;
        }

        internal (Bitmap, ChartModel) RenderChartToBitmap(Rectangle bounds, IChart chart)
        {
            return RenderChartToBitmap(chart, bounds, _designer.MetricsProvider, _designer.FontsFactory,
                _designer.ConversionService.ScalingFactor);
        }

        /// <summary>
        /// The caller receives the new bitmap and owns it. The model describes what ChartRenderer
        /// laid out.
        /// </summary>
        internal static (Bitmap, ChartModel) RenderChartToBitmap(IChart chart, Rectangle bounds,
            ITextMetricsProvider provider, IFontsFactory factory, float scalingFactor)
        {
            // A null chart is turned into an exception, which RenderChart catches and shows as an
            // error bitmap.
            if (chart == null)
                throw new NullReferenceException("Chart is null (likely its not implemented something)");
            var bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
            var g = Graphics.FromImage(bmp);
            g.ScaleTransform(scalingFactor, scalingFactor);
            g.TwipsUnit();
            var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
            var canvas = Drawing.Gdi.GraphicsCanvasFactory.Create(g, factory, new Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings
            {
                LineBreaking = configurationManager.GetLineBreaking(),
                FontHinting = configurationManager.IsTrueTypeFontHinting() ? FontHinting.ClearType : FontHinting.Normal
            });

            // Same pixel-to-twips conversion as in the error bitmap. Bounds is moved to the origin
            // because the bitmap has its own coordinate space.
            const int th = 1440;
            var xx = th / g.DpiX;
            var yy = th / g.DpiY;
            bounds.X = 0;
            bounds.Y = 0;
            bounds.Width = (int)(bounds.Width * xx / scalingFactor);
            bounds.Height = (int)(bounds.Height * yy / scalingFactor);
            var backgroundColor = chart.Style.BackgroundColor.ToColor();
            // A transparent background is painted white, so the cached bitmap is always filled
            // with a solid color first.
            canvas.FillRectangle(canvas.CreateSolidBrush(backgroundColor.IsTransparent() ? Color.White : chart.Style.BackgroundColor.ToColor()),bounds);

            var backgroundGradientEndColor = chart.Style.BackgroundGradientEndColor.ToColor();
            // The style stores the gradient type as a name. A name that is not a GradientType
            // member makes Enum.Parse throw, and the callers turn that into an error image.
            var backgroundGradientType = (GradientType)Enum.Parse(typeof(GradientType),chart.Style.BackgroundGradientType);

            // The gradient is painted over the solid fill. For types without a gradient,
            // CreateGradientBrush returns a solid brush in the start color.
            using (var brush = CreateGradientBrush(canvas, backgroundGradientType, backgroundColor,
                backgroundGradientEndColor, bounds))
            {
                canvas.FillRectangle(brush, bounds);
            }

            var textLayoutService = new Rendering.Text.TextLayoutService(chart.Style.Language);
            // The chart is laid out in the twips rectangle. The returned model is what RenderChart
            // hands to the designer.
            var model = ChartRenderer.Render(chart, provider, canvas, null, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height),textLayoutService);

            return (bmp, model);
        }

        public void Dispose()
        {
            _debounceTimer?.Dispose();
            _renderedBitmap?.Dispose();
        }

        /// <summary>
        /// A zero-width or zero-height area gets a plain solid brush in the start color instead of
        /// a gradient.
        /// </summary>
        public static BrushEx CreateGradientBrush(IDrawingCanvas canvas, GradientType gradientType, Color startColor, Color endColor, RectangleF bounds)
        {
            if (bounds.Width == 0 ||
                bounds.Height == 0)
                return canvas.CreateSolidBrush(startColor);

            BlendEx blend = null;
            // The two center variants share a blend with factors 0, 1, 0 at positions 0, 0.5, 1.
            // This gives the start color at both edges and the end color in the middle.
            if (gradientType == GradientType.LeftCenterRight ||
                gradientType == GradientType.TopCenterBottom)
            {
                blend = new BlendEx();
                blend.Positions = new float[] { 0f, 0.5f, 1f };
                blend.Factors = new float[] { 0f, 1f, 0f };
            }

            BrushEx brush;
            switch (gradientType)
            {
                case GradientType.LeftRight:
                    // The gradient runs horizontally along the top edge, so colors change only
                    // left to right.
                    brush = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top),
                        startColor, endColor, null);
                    break;
                case GradientType.LeftCenterRight:
                    brush = canvas.CreateLinearGradientBrush(new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top),
                        startColor, endColor, blend);
                    break;
                case GradientType.TopBottom:
                    brush = canvas.CreateLinearGradientBrush(
                        new PointF(bounds.Left, bounds.Top),
                        new PointF(bounds.Left, bounds.Bottom),
                        startColor, endColor, null);
                    break;
                case GradientType.TopCenterBottom:
                    brush = canvas.CreateLinearGradientBrush(
                        new PointF(bounds.Left, bounds.Top),
                        new PointF(bounds.Left, bounds.Bottom),
                        startColor, endColor, blend);
                    break;
                case GradientType.DiagonalLeft:
                    // The gradient runs from top-left to bottom-right, while DiagonalRight below
                    // runs from top-right to bottom-left.
                    brush = canvas.CreateLinearGradientBrush(
                        new PointF(bounds.Left, bounds.Top),
                        new PointF(bounds.Right, bounds.Bottom),
                        startColor, endColor, null);
                    break;
                case GradientType.DiagonalRight:
                    brush = canvas.CreateLinearGradientBrush(
                        new PointF(bounds.Right, bounds.Top),
                        new PointF(bounds.Left, bounds.Bottom),
                        startColor, endColor, null);
                    break;
                case GradientType.Center:
                    // The factor is (√2−1)/2, about 0.207. Inflating by it on each side makes the
                    // rectangle √2 times larger, so the ellipse touches the original corners. For
                    // example, 100×50 becomes about 141.4×70.7 around the same center.
                    var factor = (float)(Math.Sqrt(2) - 1) / 2;
                    var rect = RectangleF.Inflate(bounds, bounds.Width * factor, bounds.Height * factor);
                    var center = new PointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    brush = canvas.CreateRadialGradientBrush(
                        center,
                        Math.Abs(rect.Width / 2),
                        Math.Abs(rect.Height / 2),
                        startColor, endColor);
                    break;
                // Any other gradient type gives a solid brush in the start color.
                default:
                    brush = canvas.CreateSolidBrush(startColor);
                    break;
            }

            return brush;
        }

        /// <summary>
        /// Stopping the timer makes each restart fire only once. The chart is rendered at the
        /// bounds recorded by the last normal paint.
        /// </summary>
        private void debounceTimer_Tick(object? sender, EventArgs e)
        {
            _debounceTimer.Stop();
            RenderChart(_pendingBounds);
        }
    }
}

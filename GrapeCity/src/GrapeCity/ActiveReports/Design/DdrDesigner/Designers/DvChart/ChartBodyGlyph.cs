/*
 * Draws a chart control on the designer surface. Paint renders the designer's design-time chart
 * into an off-screen bitmap the size of the glyph bounds, and can recolour it through a colour
 * matrix. It then paints the selection and borders on top. Any exception thrown while rendering is
 * caught and shown as a message on a white box instead of the chart. The static
 * RenderChartToBitmap needs no designer, while the instance overload supplies the designer's
 * metrics, fonts and scaling and hands the resulting chart model back to the designer.
 */
using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class ChartBodyGlyph : ControlBodyGlyph, IImageGlyph
    {
        private readonly IImageGlyph _imageGlyphImplementation;
        private readonly DvChartDesigner _designer;
        private readonly Behavior.Behavior _behavior;

        public ChartBodyGlyph(DvChartDesigner designer) : base(designer.BehaviorService, designer, null)
        {
            _designer = designer;
            _behavior = designer.Behavior;
        }

        public override Behavior.Behavior Behavior => _behavior;

        internal override object GetObjectAtPoint(Point point)
        {
            // Any hit test on the body first resets the designer's selected item to the chart
            // component itself, and only then runs the base lookup.
            _designer.SelectedItem = _designer.Component;
            return base.GetObjectAtPoint(point);
        }

        public override void Paint(PaintEventArgs e)
        {
            Paint(e, null);
        }

        public void Paint(PaintEventArgs e, ColorMatrix colorMatrix)
        {
            // When PaintSelectionOnly returns true the chart is not redrawn, but selection and
            // borders are painted in either case.
            if (!PaintSelectionOnly(e))
            {
                // The graphics state is saved so that transforms or clipping left by the chart
                // render do not carry over into the selection painting below.
                GraphicsState gs = e.Graphics.Save();
                try
                {
                    Render(_designer.DesignTimeChart, e.Graphics, colorMatrix);
                }
                catch (Exception exc)
                {
                    RenderException(e.Graphics, Bounds, exc);
                }
                finally
                {
                    e.Graphics.Restore(gs);
                }
            }

            RenderSelectionAndBorders(e, colorMatrix);
        }

        /// <summary>
        /// Covers the whole rectangle in white, then insets it by 2 pixels on each side so the
        /// message text does not touch the edge.
        /// </summary>
        private static void RenderException(Graphics g, RectangleF rect, Exception exc)
        {
            using (Font f = new Font(FontFamily.GenericSansSerif.Name, 8f))
            {
                g.FillRectangle(Brushes.White, rect);
                rect.Inflate(-2, -2);
                g.DrawString(string.Format(CommonResources.ChartInternalError, exc.Message), f, Brushes.Black, rect);
            }
        }

        public override Guid UIContext
        {
            get
            {
                return UIContexts.DvChartUIContext;
            }
        }

        private void Render(IChart theChart, Graphics g, ColorMatrix cm)
        {
            if (theChart == null)
            {
                g.DrawString("Chart is null (likely its not implemented something)",
                    new Font("Arial", 10), new SolidBrush(Color.Red), Bounds);
                return;
            }
            ImageAttributes imageAttributes = new ImageAttributes();
            // The matrix is applied only to bitmap colours; with no matrix the image attributes
            // keep their defaults and the chart is drawn unchanged.
            if (cm != null)
            {
                imageAttributes.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            }
            using var bmap = RenderChartToBitmap(Bounds, theChart);
            // The bitmap is drawn from its full pixel size into Bounds.
            g.DrawImage(bmap, Bounds, 0, 0, bmap.Width, bmap.Height, GraphicsUnit.Pixel, imageAttributes);
        }

        /// <summary>The colour a transparent chart is painted on (white when not set).</summary>
        internal Color? BackgroundFallbackColor { get; set; }

        internal Bitmap RenderChartToBitmap(Rectangle rect, IChart theChart)
        {
            // Stores the model returned with the bitmap on the designer, so each repaint replaces
            // the designer's model.
            var (res, model) = RenderChartToBitmap(theChart, rect, _designer.MetricsProvider, _designer.FontsFactory, _designer.ConversionService.ScalingFactor, BackgroundFallbackColor);
            _designer.SetModel(model);
            return res;
        }

        /// <summary>Renders a chart with no designer (the data binding wizard's colour preview).</summary>
        internal static (Bitmap, ChartModel) RenderChartToBitmap(IChart theChart, Rectangle rect, ITextMetricsProvider metricsProvider, Drawing.Core.IFontsFactory fontsFactory, float factor, Color? backgroundFallbackColor = null)
        {
            // The bitmap is created at the requested pixel size, and the caller owns it and must
            // dispose it.
            var res = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
            using var graphic = Graphics.FromImage(res);
            graphic.ScaleTransform(factor, factor);
            GraphicsUnitConverter.TwipsUnit(graphic);
            // The configuration manager is read only for the line-breaking setting that the canvas
            // uses.
            IConfigurationManager configManager = GlobalServices.Instance.EnsureConfigurationManager(null);

            var canvas = GraphicsCanvasFactory.Create(graphic, fontsFactory, new GraphicsCanvasFactory.CanvasSettings { LineBreaking = configManager.GetLineBreaking() });
            // 1440 divided by the DPI gives units per pixel at 1440 per inch, which is 15 at 96
            // DPI.
            float hRes = 1440 / graphic.DpiX;
            float vRes = 1440 / graphic.DpiY;

            // The rectangle is converted from pixels to the scaled drawing space. At 96 DPI with a
            // factor of 1.5, a 200×100 bitmap becomes 200*15/1.5 = 2000 by 100*15/1.5 = 1000. The
            // origin is moved to 0,0 because drawing happens inside the bitmap itself.
            rect.X = 0;
            rect.Y = 0;
            rect.Width = (int)(rect.Width * hRes / factor);
            rect.Height = (int)(rect.Height * vRes / factor);

            Color bgColor = theChart.Style.BackgroundColor.ToColor();
            // A transparent background is painted on the fallback colour so the preview stays visible.
            BrushEx brush = canvas.CreateSolidBrush(bgColor.IsTransparent() ? backgroundFallbackColor ?? Color.White : theChart.Style.BackgroundColor.ToColor());
            canvas.FillRectangle(brush, rect);

            // Text in the chart is laid out using the chart style's language.
            var textProvider = new TextLayoutService(theChart.Style.Language);
            return (res, ChartRenderer.Render(theChart, metricsProvider, canvas, null, new RectangleF(rect.X, rect.Y, rect.Width, rect.Height), textProvider));
        }
    }
}

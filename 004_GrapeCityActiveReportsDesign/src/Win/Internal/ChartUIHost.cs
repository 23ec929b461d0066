/*
 * Paints the chart designer's body glyph. The chart is rendered at unscaled coordinates under the
 * designer's zoom transform, with an optional color matrix, and then selection and borders are
 * drawn on top. Hit-testing objects on the glyph also selects the chart component.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    sealed partial class ChartUIHost : IDisposable
    {
        private sealed partial class ChartBodyGlyph : global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph, IImageGlyph
        {
            public ChartBodyGlyph(ChartUIHost chartUIHost) :
                base(chartUIHost.designer.BehaviorService, chartUIHost.designer, chartUIHost.Behavior)
            {
                // The host is kept so that painting and hit handling can reach its designer and
                // renderer.
                chartUI = chartUIHost;
                behavior = chartUIHost.Behavior;
            }

            public override global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior Behavior { get { return behavior; } }

            public override Cursor GetHitTest(global::System.Drawing.Point p)
            {
                return base.GetHitTest(p);
            }

            internal override object GetObjectAtPoint(global::System.Drawing.Point p)
            {
                // Hit-testing has a side effect: it makes the chart component the host's selected
                // item before deferring to the base lookup.
                chartUI.SelectedItem = chartUI.designer.Component;
                return base.GetObjectAtPoint(p);
            }

            public override void Paint(PaintEventArgs pe)
            {
                Paint(pe, null);
            }

            public void Paint(PaintEventArgs pe, global::System.Drawing.Imaging.ColorMatrix matrix)
            {
                // When only the selection needs repainting, chart rendering is skipped, but
                // selection and borders are still drawn.
                if (!PaintSelectionOnly(pe))
                {
                    global::System.Drawing.Drawing2D.GraphicsState state = pe.Graphics.Save();
                    try
                    {
                        // Bounds are in zoomed pixels. They are reverse-scaled and then a
                        // ScaleTransform by the same factor is applied, so a 200-pixel-wide glyph
                        // at factor 2 renders a 100-unit chart that is drawn 200 pixels wide.
                        var rect = chartUI.designer.ConversionService.ReverseScale(Bounds);
                        var scale = chartUI.designer.ConversionService.ScalingFactor;
                        pe.Graphics.ScaleTransform(scale, scale);
                        var atributes = new global::System.Drawing.Imaging.ImageAttributes();
                        if (matrix != null)
                        {
                            // The color matrix is applied to bitmap drawing only; a null matrix
                            // leaves colors unchanged.
                            atributes.SetColorMatrix(matrix, global::System.Drawing.Imaging.ColorMatrixFlag.Default, global::System.Drawing.Imaging.ColorAdjustType.Bitmap);
                        }
                        chartUI.RenderChart(pe.Graphics, rect, BackgroundBrush, atributes);
                    }
                    finally
                    {
                        // Restoring the saved state undoes the scale transform before selection
                        // and borders are drawn in screen units.
                        pe.Graphics.Restore(state);
                    }
                }
                RenderSelectionAndBorders(pe, matrix);
            }

            public override Guid UIContext
            {
                get { return DesignUIContexts.ChartUIContext; }
            }
        }
    }
}

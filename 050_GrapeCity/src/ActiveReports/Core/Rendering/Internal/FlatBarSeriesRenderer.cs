/*
 * Draws each bar as a flat rectangle on the shared bar layout, with fill and border taken from
 * each point's style.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class FlatBarSeriesRenderer : BarSeriesRendererBase
    {
        public FlatBarSeriesRenderer()
        {
        }

        /// <summary>
        /// The argument is stored as the base class's point width directly, without passing through
        /// the PointWidth setter's clamp.
        /// </summary>
        public FlatBarSeriesRenderer(float barGapPct)
                : base(barGapPct)
        {
        }

        public override bool ClippingRequired
        {
            get
            {
                return true;
            }
        }

        protected override void GetBarShape(ChartSeries2 seriesView, int seriesNumber, int seriesIndex, out ChartDrawable shape, out PointF barCenter)
        {
            GraphicStyle style = seriesView.Point[seriesIndex].SeriesStyle as GraphicStyle;

            RectangleF rect1 = RectangleF.Empty;
            PointF Pt = PointF.Empty;
            bool drawBars = ComputeBarBounds(seriesView, seriesNumber, seriesIndex, ref rect1, ref Pt);

            // The border is used only when the point style has a visible pen and ComputeBarBounds
            // returned true.
            bool hasBorder = style != null && !GraphicsHelper.LineIsNullOrInvisible(style.BorderLine);
            Pen2 line = drawBars && hasBorder ? style.BorderLine : null;
            ChartBackdrop backdrop = null;

            // The fill needs a positive height; the style's own backdrop object is marked for
            // refresh and fitted to this bar before use.
            if (style != null && style.Backdrop != null && rect1.Height > 0)
            {
                backdrop = style.Backdrop.GraphicsBackdrop;
                backdrop.NeedsRefresh = true;
                backdrop.FitToRectangle(rect1);
            }
            if (backdrop != null || line != null)
            {
                shape = new Rectangle2(line, backdrop, rect1);
                barCenter = Pt;
            }
            else
            {
                // With neither fill nor border, no shape is produced and Draw records an empty
                // anchor.
                shape = null;
                barCenter = PointF.Empty;

            }
        }
    }
}

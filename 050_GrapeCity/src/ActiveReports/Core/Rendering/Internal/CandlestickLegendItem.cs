/*
 * Draws a candlestick series' legend entry as a miniature candle instead of a standard marker.
 * SetMarkerSize makes the marker box taller than a text line, and DrawMarker fills that box with a
 * CandlestickBar styled like the series.
 */
using System.Drawing;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CandlestickLegendItem : LegendItem2
    {
        private ChartSeries2 _seriesView;
        public CandlestickLegendItem(ChartSeries2 seriesView) : base(StdLegendMarkers.None, seriesView, seriesView.LegendText)
        {
            _seriesView = seriesView;
        }

        protected override void SetMarkerSize(float lineHeight)
        {
            // The marker box is 1.2 line heights wide and 2 high, rounded to the nearest unit; for
            // example, a 10-unit line gives a box 12 wide and 20 high.
            markerSize = new Size((int)(lineHeight * 1.2f + 0.5f), (int)(lineHeight * 2f + 0.5f));
        }

        protected override ChartDrawable CreateFillPrimitive(LegendItem legendData, RectangleF drawingRect)
        {
            CandlestickBar drawingHLOC = new CandlestickBar();
            drawingHLOC.DrawStyle = _seriesView.Style as CandleStyle;
            drawingHLOC.OverriddenWidth = drawingRect.Width;
            // The bar is centred horizontally and spans the full rectangle height; its two
            // remaining values sit one third and two thirds of the way down.
            drawingHLOC.SetValues(drawingRect.Left + drawingRect.Width / 2, drawingRect.Top, drawingRect.Bottom,
                                               drawingRect.Top + drawingRect.Height / 3,
                                               drawingRect.Top + drawingRect.Height * 2 / 3);
            return drawingHLOC;
        }
    }
}

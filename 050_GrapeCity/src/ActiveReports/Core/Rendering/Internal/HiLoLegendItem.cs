/*
 * Draws a high-low series' legend entry as a miniature OHLC bar instead of a standard marker. The
 * bar's ticks depend on the HiLoType chosen at construction, and the marker box is made two line
 * heights tall.
 */
using System.Drawing;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class HiLoLegendItem : LegendItem2
    {
        private ChartSeries2 _seriesView;
        public enum HiLoType
        {
            HiLo,
            HiLoClose,
            HiLoOpenClose
        }

        private HiLoType _hiLoType;

        public HiLoLegendItem(ChartSeries2 seriesView, HiLoType type) : base(StdLegendMarkers.None, seriesView, seriesView.LegendText)
        {
            _seriesView = seriesView;
            _hiLoType = type;
        }

        protected override void SetMarkerSize(float lineHeight)
        {
            // Width is 1.2 line heights and height is 2, rounded to the nearest unit; for example,
            // a 15-unit line gives 18 by 30.
            markerSize = new Size((int)(lineHeight * 1.2f + 0.5f), (int)(lineHeight * 2f + 0.5f));
        }

        protected override ChartDrawable CreateFillPrimitive(LegendItem legendData, RectangleF drawingRect)
        {
            OhlcBar drawingHLOC = new OhlcBar();
            drawingHLOC.DrawStyle = _seriesView.Style as OhlcStyle;
            drawingHLOC.OverriddenWidth = drawingRect.Width;
            // High and low span the full rectangle. Only HiLoOpenClose gets a value one third of
            // the way down, and only HiLoOpenClose or HiLoClose get one two thirds down; a type
            // without that tick passes 0.
            drawingHLOC.SetValues(drawingRect.Left + drawingRect.Width / 2, drawingRect.Top, drawingRect.Bottom,
                                               _hiLoType == HiLoType.HiLoOpenClose ? drawingRect.Top + drawingRect.Height / 3 : 0,
                                               _hiLoType == HiLoType.HiLoOpenClose || _hiLoType == HiLoType.HiLoClose ? drawingRect.Top + drawingRect.Height * 2 / 3 : 0);
            return drawingHLOC;
        }
    }
}

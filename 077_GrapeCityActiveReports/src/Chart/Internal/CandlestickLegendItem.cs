/*
 * Legend entry for a candlestick series: instead of a standard marker it draws a small
 * candlestick, styled by the series' CandleStyle, inside a marker box taller than the base item's.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Legend item for candle series</summary>
	internal sealed class CandlestickLegendItem : LegendItem3 { // internal
		private ChartSeries2 seriesView;

		public CandlestickLegendItem(ChartSeries2 seriesView, string legendText) : 
			base(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.None, seriesView, legendText) {
			this.seriesView = seriesView;
		}

		protected override void UpdateMarkerSize(int height){
			// A height factor of 1.5, against the base 0.6, leaves room for both the wick and the
			// body.
			this.MarkerSize = new Size((int)(height * 1.2f + 0.5f), (int)(height * 1.5f + 0.5f));
		}

		protected override SceneItem CreateMarkerGraphic(LegendItem2 item, System.Drawing.RectangleF bounds){
			CandlestickGraphic gxoReduced = new CandlestickGraphic();
			gxoReduced.DrawStyle = seriesView.Style as CandleStyle;
			// The candle is centred horizontally and spans the full height, with the two inner
			// values at one and two thirds of it; a 30-high box puts them 10 and 20 below the top.
			gxoReduced.SetValues(bounds.Left + bounds.Width / 2, bounds.Top, bounds.Bottom, bounds.Top + bounds.Height / 3, bounds.Top + bounds.Height * 2 / 3);
			return gxoReduced;
		}
	}//CandlestickLegendItem
}

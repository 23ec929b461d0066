/*
 * Two legend entries for financial series: a candlestick entry and a high-low entry. Both pass
 * StdLegendMarkers.None and the series' legend text to LegendItem2 and keep the SeriesView to read
 * its style. Each doubles the marker height so the bar has room. Each replaces CreateMarkerShape
 * with a bar spanning the marker region, whose top, bottom, one-third and two-thirds points are
 * passed to SetValues.
 */
using System.Drawing;

using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	/// <summary>
	/// Legend item for candle stick view.
	/// </summary>
    internal class OpenCloseLegendItem : LegendItem2 {
		#region ~Constructors
		public OpenCloseLegendItem(SeriesView item) 
			: base(StdLegendMarkers.None, item, item.LegendText) {
			seriesView = item;
		}

		/// <summary>
		/// Height is twice the text height; for example, 200 gives 240 × 400. Draw still clamps it
		/// to the available region height.
		/// </summary>
		protected override void SetMarkerSize(float markerSize) {
			this.markerSize = new Size(
				(int)(markerSize * 1.2f + 0.5f),
				(int)(markerSize * 2.0f + 0.5f));
		}

		/// <summary>
		/// Centred horizontally. The region's top and bottom, and the points at one third and two
		/// thirds of its height, are passed in. For a region with top 0 and height 300, these are
		/// 0, 300, 100 and 200.
		/// </summary>
		protected override Drawable CreateMarkerShape(DataPointStyle item, RectangleF region) {
			CandlestickBar result = new CandlestickBar();

			result.DrawStyle = seriesView.Style as CandlestickStyle;
			result.OverriddenWidth = region.Width;
			result.SetValues(
				region.Left + region.Width / 2,
				region.Top,
				region.Bottom,
				region.Top + region.Height / 3,
				region.Top + (region.Height * 2) / 3);

			return result;
		}
		#endregion

		#region ~Methods

		#region -privates
		#endregion
		#endregion

		#region ~Members

		#region Instance
		private SeriesView seriesView;

		#endregion
		#endregion
	}

	/// <summary>
	/// Legend item for high low series view.
	/// </summary>
    internal class HiLoLegendItem : LegendItem2 {
    /// <summary>
    /// Selects which of the two inner values the legend bar receives.
    /// </summary>
    public enum HiLoType {
        HiLo,
        HiLoClose,
        HiLoOpenClose
        }

		#region ~Constructors
        public HiLoLegendItem(SeriesView item, HiLoType type) 
			: base(StdLegendMarkers.None, item, item.LegendText) {
			seriesView = item;
			hiLoType = type;
		}

		protected override void SetMarkerSize(float markerSize) {
			this.markerSize = new Size(
				(int)(markerSize * 1.2f + 0.5f),
				(int)(markerSize * 2.0f + 0.5f));
		}

		/// <summary>
		/// HiLo passes 0 for both inner values. HiLoClose supplies only the two-thirds value, and
		/// HiLoOpenClose supplies both, as in the candlestick entry.
		/// </summary>
		protected override Drawable CreateMarkerShape(DataPointStyle item, RectangleF region) {
			OhlcBar result = new OhlcBar();

			result.DrawStyle = seriesView.Style as OhlcStyle;
			result.OverriddenWidth = region.Width;
			result.SetValues(
				region.Left + region.Width / 2,
				region.Top,
				region.Bottom,
				hiLoType == HiLoType.HiLoOpenClose ? region.Top + region.Height / 3 : 0,
				(hiLoType == HiLoType.HiLoOpenClose || hiLoType == HiLoType.HiLoClose) ?
					region.Top + (region.Height * 2) / 3 : 0);

			return result;
		} 
		#endregion

		#region ~Members

		#region Instance
		private SeriesView seriesView;

		HiLoType hiLoType;

		#endregion
		#endregion
	}
}

/*
 * Trendline item view for discrete-point trendlines on stock plots. It keeps the base view's
 * behaviour and replaces only how points are extracted, using the stock point extractor.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _StockDiscretePointTrendlineOverlayItemView : _CartesianDiscretePointTrendlineOverlayItemView
	{
		public _StockDiscretePointTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, DiscretePointTrendline trendLine) : base(overlayView, overlayGroupView, slice, trendLine)
		{
		}
		protected override IXyPoints _extractData(_CartesianOverlayDataSlice slice)
		{
			// Reads the slice's value field through the plot view owned by the trendline overlay.
			return _StockPointDataExtractor.extract(_cartesianTrendlineOverlayView()._getCartesianPlotView(), slice, slice._valueField());
		}
	}
}

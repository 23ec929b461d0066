/*
 * Functional trendline item view for stock plots. It passes the forecast option to the base view
 * and overrides only how the slice's points are extracted.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _StockFunctionalTrendlineOverlayItemView : _CartesianFunctionalTrendlineOverlayItemView
	{
		public _StockFunctionalTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice, _FunctionalTrendline trendLine, Options.ITrendlineForecastOption forecast) : base(overlayView, overlayGroupView, slice, trendLine, forecast)
		{
		}
		protected override IXyPoints _extractData(_CartesianOverlayDataSlice slice)
		{
			// Uses the same extraction as the discrete-point stock trendline, so both trendline
			// kinds read stock points the same way.
			return _StockPointDataExtractor.extract(_cartesianTrendlineOverlayView()._getCartesianPlotView(), slice, slice._valueField());
		}
	}

}

/*
 * Splits a stock series' point views into overlay data slices. In the ordinary case this is one
 * slice under the value definition's identifier, and when several HLOC values are shown it is four
 * slices named after the price fields.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _StockOverlayDataSlicer: _CartesianOverlayDataSlicer
	{
		protected override List<_CartesianOverlayDataSlice> _sliceValues(List<ICartesianPointView> pointViews, ICartesianSeriesView seriesView, IValueEncodingDefinition valueDefinition, bool multiValues)
		{
			var dataSlices = new List<_CartesianOverlayDataSlice>();

			var stockPointViews = pointViews.asArray<_StockPointView>();

			// Unless multiValues is set and the definition is an HLOC one, every point view goes
			// into one slice.
			if (!multiValues || !(valueDefinition is IHlocStockValueEncodingDefinition))
			{
				dataSlices.push(new _CartesianOverlayDataSlice(pointViews, valueDefinition._getIdentifier(), seriesView));
			}
			else
			{
				// Each slice keeps only points whose field is not NaN, and the names match the
				// fields _StockPointDataExtractor reads.
				dataSlices.push(
					new _CartesianOverlayDataSlice(stockPointViews.filter(point => !Functions.isNaN(point.high)).asArray<ICartesianPointView>(), "high", seriesView),
					new _CartesianOverlayDataSlice(stockPointViews.filter(point => !Functions.isNaN(point.low)).asArray<ICartesianPointView>(), "low", seriesView),
					new _CartesianOverlayDataSlice(stockPointViews.filter(point => !Functions.isNaN(point.open)).asArray<ICartesianPointView>(), "open", seriesView),
					new _CartesianOverlayDataSlice(stockPointViews.filter(point => !Functions.isNaN(point.close)).asArray<ICartesianPointView>(), "close", seriesView)
				);
			}

			return dataSlices;
		}
	}
}

/*
 * Splits a series' point views into the overlay data slices used by stock plots. For a multi-value
 * HLOC stock encoding it builds four slices named high, low, open and close. Each of those slices
 * keeps only the points whose matching price is a number. Any other case yields one slice holding
 * every point under the value definition's identifier. The slices come back in the order they were
 * pushed.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StockOverlayDataSlicer : _CartesianOverlayDataSlicer
    {
        protected override List<_CartesianOverlayDataSlice> _sliceValues(
            List<ICartesianPointView> pointViews,
            ICartesianSeriesView seriesView,
            IValueEncodingDefinition valueDefinition,
            bool multiValues)
        {
            var slices = new List<_CartesianOverlayDataSlice>();
            // Both conditions are needed; a stock definition with multiValues false still falls to
            // the single-slice branch.
            if (multiValues && valueDefinition is IHlocStockValueEncodingDefinition)
            {
                // The point views are read as stock point views so each of the four prices can be
                // tested.
                var pvs = pointViews.asArray<_StockPointView>();
                // Each price is filtered on its own, so the four slices can differ in length; a
                // point missing only its open price appears in the high, low and close slices but
                // not the open one.
                slices.push(
                    new _CartesianOverlayDataSlice(
                        pvs.filter(pv => !Functions.isNaN(pv.high)).asArray<ICartesianPointView>(),
                        "high",
                        seriesView,
                        false,
                        false
                    )
                );
                slices.push(
                    new _CartesianOverlayDataSlice(
                        pvs.filter(pv => !Functions.isNaN(pv.low)).asArray<ICartesianPointView>(),
                        "low",
                        seriesView,
                        false,
                        false
                    )
                );
                slices.push(
                    new _CartesianOverlayDataSlice(
                        pvs.filter(pv => !Functions.isNaN(pv.open)).asArray<ICartesianPointView>(),
                        "open",
                        seriesView,
                        false,
                        false
                    )
                );
                slices.push(
                    new _CartesianOverlayDataSlice(
                        pvs.filter(pv => !Functions.isNaN(pv.close)).asArray<ICartesianPointView>(),
                        "close",
                        seriesView,
                        false,
                        false
                    )
                );
            }
            else
            {
                // Here no filtering happens, and NaN values stay in the slice.
                slices.push(
                    new _CartesianOverlayDataSlice(
                        pointViews,
                        valueDefinition._getIdentifier(),
                        seriesView,
                        false,
                        false
                    )
                );
            }

            // The list holds either four slices or one.
            return slices;
        }
    }
}

/*
 * Splits a cartesian group's visible point views into slices for overlays. At any detail level
 * other than grouped, each series is sliced on its own with its series view attached. At the
 * grouped level, the filtered points of all series are merged and sliced once with no series view.
 * For a range value definition with multiValues set, each slice is split further into an "upper"
 * and a "lower" slice.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianOverlayDataSlicer
    {
        public System.Collections.Generic.List<_CartesianOverlayDataSlice> _slice(ICartesianGroupView groupView, GrapeCity.DataVisualization.Options.DetailLevel detailLevel, bool multiValues)
        {
            var valueDefinition = groupView._getCartesianGroupDataModel()._yValueDefinition();
            var slices = new System.Collections.Generic.List<_CartesianOverlayDataSlice>();
            // Example: three series with a range definition and multiValues true give six slices
            // here, but only two at the grouped level.
            if (detailLevel != GrapeCity.DataVisualization.Options.DetailLevel.grouped) {
                var seriesViews = groupView._getCartesianSeriesViews();
                for (var index = 0; index < seriesViews.Count; ++index) {
                    var seriesView = seriesViews[index];
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(slices, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(this._sliceValues(seriesView._filterPointViews(), seriesView, valueDefinition, multiValues)));
                }
            }
            else {
                var pointViews = new System.Collections.Generic.List<ICartesianPointView>();
                foreach (var seriesView in groupView._getCartesianSeriesViews()) {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(pointViews, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(seriesView._filterPointViews()));
                }
                // A null series view marks the merged slice as spanning every series.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(slices, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray(this._sliceValues(pointViews, null, valueDefinition, multiValues)));
            }
            return slices;
        }
        /// <summary>
        /// Virtual, so derived slicers can replace how one list of points becomes slices.
        /// </summary>
        protected virtual System.Collections.Generic.List<_CartesianOverlayDataSlice> _sliceValues(System.Collections.Generic.List<ICartesianPointView> pointViews, ICartesianSeriesView seriesView, IValueEncodingDefinition valueDefinition, bool multiValues)
        {
            var slices = new System.Collections.Generic.List<_CartesianOverlayDataSlice>();
            // A single slice keyed by the definition's own identifier is used unless both
            // multiValues is set and the definition is a range.
            if (!multiValues || !((object)valueDefinition is IRangeValueEncodingDefinition))
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(slices, new _CartesianOverlayDataSlice[] { new _CartesianOverlayDataSlice(pointViews, valueDefinition._getIdentifier(), seriesView, false, false) });
            }
            else
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(slices, new _CartesianOverlayDataSlice[] { new _CartesianOverlayDataSlice(pointViews, "upper", seriesView, false, true) });
                // The two range slices share the same point list and differ only in key and first
                // flag.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(slices, new _CartesianOverlayDataSlice[] { new _CartesianOverlayDataSlice(pointViews, "lower", seriesView, true, true) });
            }
            return slices;
        }
    }
}

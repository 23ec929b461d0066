/*
 * Splits a Cartesian group's filtered point views into overlay data slices, each tied to a value
 * identifier and optionally a series. At the Total detail level, all series' point views are
 * pooled and sliced once with no series. Otherwise each series is sliced on its own.
 * `_sliceValues` makes one slice per call, or two ("upper" and "lower") for a range value
 * definition when `multiValues` is set.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianOverlayDataSlicer
    {
        public System.Collections.Generic.List<_CartesianOverlayDataSlice> _slice(
          ICartesianGroupView groupView,
          GrapeCity.DataVisualization.Options.DetailLevel detailLevel,
          bool multiValues)
        {
            // The group's y-value definition decides the slice identifiers for every series.
            var valueEncodingDefinition = groupView._getCartesianGroupDataModel()._yValueDefinition();
            var cartesianOverlayDataSliceList = new System.Collections.Generic.List<_CartesianOverlayDataSlice>();
            if (detailLevel == GrapeCity.DataVisualization.Options.DetailLevel.Total)
            {
                // Pooled list of every series' filtered points, so Total produces one set of
                // slices for the whole group.
                var pointViews = new System.Collections.Generic.List<ICartesianPointView>();
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                    pointViews.push(seriesView._filterPointViews().toArray());
                // Series is null here because the pooled points span all series. Example: three
                // series with a range definition and `multiValues` give two slices at Total but
                // six otherwise.
                cartesianOverlayDataSliceList.push(_sliceValues(pointViews, null, valueEncodingDefinition, multiValues).toArray());
            }
            else
            {
                foreach (var seriesView in groupView._getCartesianSeriesViews())
                    cartesianOverlayDataSliceList.push(_sliceValues(seriesView._filterPointViews(), seriesView, valueEncodingDefinition, multiValues).toArray());
            }
            return cartesianOverlayDataSliceList;
        }

        protected virtual System.Collections.Generic.List<_CartesianOverlayDataSlice> _sliceValues(
          System.Collections.Generic.List<ICartesianPointView> pointViews,
          ICartesianSeriesView seriesView,
          IValueEncodingDefinition valueDefinition,
          bool multiValues)
        {
            var list = new System.Collections.Generic.List<_CartesianOverlayDataSlice>();
            if (!multiValues)
            {
                // Without `multiValues`, even a range definition yields a single slice named by
                // its identifier.
                list.push(new _CartesianOverlayDataSlice(pointViews, valueDefinition._getIdentifier(), seriesView, false, false));
            }
            else
            {
                switch (valueDefinition)
                {
                    // A range definition splits into an upper and a lower slice over the same
                    // points. The lower slice differs from the upper only in its first flag being
                    // true, and both set the second flag.
                    case IRangeValueEncodingDefinition _:
                        list.push(new _CartesianOverlayDataSlice(pointViews, "upper", seriesView, false, true));
                        list.push(new _CartesianOverlayDataSlice(pointViews, "lower", seriesView, true, true));
                        break;
                    // Any other definition keeps the single identifier-named slice, both flags
                    // false.
                    default:
                        list.push(new _CartesianOverlayDataSlice(pointViews, valueDefinition._getIdentifier(), seriesView, false, false));
                        break;
                }
            }
            return list;
        }
    }
}

/*
 * Works out the value extent covered by an error bar overlay, optionally limited to a window of X
 * and Y scale values. getOverlayRange walks the overlay view's groups, drops item views whose
 * point falls outside the given bounds, asks each group for a [min, max] range and merges these
 * across groups. The merged extent goes into the Y side or the X side of the result, depending on
 * whether the overlay view reports itself as Y-related.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianErrorBarOverlayRangePolicy : IOverlayRangePolicy
    {
        readonly IErrorBarCartesianOverlayView _overlayView;

        public IOverlayRange getOverlayRange(double? startX = default(double?), double? endX = default(double?), double? startY = default(double?), double? endY = default(double?))
        {
            _OverlayRange range = new _OverlayRange();

            bool yRelated = this._overlayView._isYRelated();

            bool isFirst = true;

            foreach (var group in this._overlayView._groups())
            {
                System.Collections.Generic.List<IErrorBarCartesianOverlayItemView> itemViews = group._itemViews();

                // Filtering happens only when at least one bound is given; otherwise every item
                // view of the group is passed to _range.
                if (startX.HasValue || endX.HasValue || startY.HasValue || endY.HasValue)
                {
                    itemViews = itemViews.filter((itemView) =>
                    {
                        ICartesianPointView pointView = itemView._pointView();

                        ICartesianGroupView groupView = pointView._getCartesianSeriesView()._getCartesianGroupView();

                        double? x = groupView._getXScaleValue(pointView);

                        // A point with no X scale value is not excluded by the X bounds.
                        if (x.HasValue && !this.isInRange(x.Value, startX, endX))
                        {
                            return false;
                        }

                        // Only the upper Y of the point's scale value is checked, and a missing
                        // upper Y keeps the item.
                        double? y = groupView._getYScaleValue(pointView).upperY;

                        if (!y.HasValue)
                        {
                            return true;
                        }

                        return this.isInRange(y.Value, startY, endY);
                    });
                }

                // A group that returns null adds nothing; otherwise entry 0 is read as its minimum
                // and entry 1 as its maximum.
                System.Collections.Generic.List<double?> yRange = group._range(itemViews);

                if (yRange == null)
                {
                    continue;
                }

                double? minYI = yRange.@get(0);

                double? maxYI = yRange.@get(1);

                // The first group that yields a range seeds the result directly; later groups only
                // widen it through Math.max and Math.min.
                if (isFirst)
                {
                    if (yRelated)
                    {
                        range.minY = minYI;

                        range.maxY = maxYI;
                    }
                    else
                    {
                        // When the overlay is not Y-related, the group's range is stored as the X
                        // extent.
                        range.maxX = maxYI;

                        range.minX = minYI;
                    }

                    isFirst = false;
                }
                else if (yRelated)
                {
                    range.maxY = Math.max(new double?[] { range.maxY, maxYI });

                    range.minY = Math.min(new double?[] { range.minY, minYI });
                }
                else
                {
                    range.maxX = Math.max(new double?[] { range.maxX, maxYI });

                    range.minX = Math.min(new double?[] { range.minX, minYI });
                }
            }

            return range;
        }

        public _CartesianErrorBarOverlayRangePolicy(IErrorBarCartesianOverlayView overlayView)
        {
            this._overlayView = overlayView;
        }

        /// <summary>
        /// Both bounds are inclusive and a null bound is open; e.g. value 5 with min 5 and max null
        /// returns true, and value 6 with max 5 returns false.
        /// </summary>
        bool isInRange(double value, double? min, double? max)
        {
            if (min.HasValue && value < min.Value)
            {
                return false;
            }

            if (max.HasValue && value > max.Value)
            {
                return false;
            }

            return true;
        }
    }
}

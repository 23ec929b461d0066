/*
 * Works out the data extent an error-bar overlay covers on a cartesian chart, so the chart can fit
 * its axis to the bars. For each group of the overlay, getOverlayRange may first drop item views
 * whose points fall outside optional bounds, using _inRange. It then asks the group for the range
 * of the remaining items and merges that into one _OverlayRange. The result goes into the Y fields
 * or the X fields, depending on the overlay view's _isYRelated flag.
 */
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianErrorBarOverlayRangePolicy : IOverlayRangePolicy
    {
        private readonly IErrorBarCartesianOverlayView _overlayView;

        /// <summary>
        /// Any bound left null is open on that side, and when all four are null no filtering is
        /// done. Example: two groups whose ranges are [2, 5] and [1, 4] give a minimum of 1 and a
        /// maximum of 5.
        /// </summary>
        public IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null,
            double? endY = null)
        {
            var range = new _OverlayRange();
            var isYRelated = this._overlayView._isYRelated();
            // The first group that yields a range seeds the result. Later groups only widen it, so
            // the min/max merge never compares against the unset fields. If no group yields a
            // range, the range is returned as constructed.
            var isDefault = true;
            foreach (var group in _overlayView._groups())
            {
                var itemViews = group._itemViews();
                if (startX != null || endX != null || startY != null || endY != null)
                {
                    itemViews = itemViews.filter(item =>
                    {
                        var pointView = item._pointView();
                        var groupView = pointView._getCartesianSeriesView()._getCartesianGroupView();
                        var xScaleValue = groupView._getXScaleValue(pointView);

                        // A point with no x scale value is not excluded by the x bounds.
                        if (xScaleValue != null && (!this._inRange(xScaleValue.Value, startX, endX)))
                        {
                            return false;
                        }

                        var yScaleValue = groupView._getYScaleValue(pointView);
                        // Only the upper y value is tested against the y bounds, and a null one
                        // keeps the item.
                        var yValue = yScaleValue.upperY;
                        return yValue == null || this._inRange(yValue.Value, startY, endY);
                    });
                }

                var range_1 = group._range(itemViews.ToList());
                if (range_1 == null)
                {
                    continue;
                }

                // The group's range is read as two entries, the first as the lower end and the
                // second as the upper end. The same pair fills the X fields when the overlay is
                // not Y related.
                var rangeMinY = range_1.get(0);
                var rangeMaxY = range_1.get(1);
                if (isDefault)
                {
                    if (isYRelated)
                    {
                        range.minY = rangeMinY;
                        range.maxY = rangeMaxY;
                    }
                    else
                    {
                        range.maxX = rangeMaxY;
                        range.minX = rangeMinY;
                    }

                    isDefault = false;
                }
                else
                {
                    if (isYRelated)
                    {
                        range.maxY = Math.max(range.maxY, rangeMaxY);
                        range.minY = Math.min(range.minY, rangeMinY);
                    }
                    else
                    {
                        range.maxX = Math.max(range.maxX, rangeMaxY);
                        range.minX = Math.min(range.minX, rangeMinY);
                    }
                }
            }

            return range;
        }

        public _CartesianErrorBarOverlayRangePolicy(IErrorBarCartesianOverlayView overlayView)
        {
            _overlayView = overlayView;
        }

        /// <summary>
        /// Returns false when a is below the lower bound b or above the upper bound c. A null bound
        /// is skipped. Both ends are inclusive, so a value equal to a bound is in range.
        /// </summary>
        private bool _inRange(double a, double? b, double? c)
        {
            switch (true)
            {
                case true when b != null && a < b:
                case true when c != null && a > c:
                    return false;
                default:
                    return true;
            }
        }
    }
}

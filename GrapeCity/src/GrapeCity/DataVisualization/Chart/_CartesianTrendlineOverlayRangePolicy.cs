/*
 * Computes the bounding box of the points of every trendline item in an overlay view, optionally
 * clipped to a window. getOverlayRange walks the item views of the overlay view given to the
 * constructor. For each item it finds the min and max x and y among the points inside the window,
 * then merges these into one _OverlayRange.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrendlineOverlayRangePolicy : IOverlayRangePolicy
    {
        private readonly ITrendlineCartesianOverlayView _overlayView;

        /// <summary>
        /// Each bound is optional. A null bound drops that side of the window, because comparing a
        /// null nullable double with a number is false. For points (1,5), (3,2) and (7,9) with
        /// startX 2, the result is x from 3 to 7 and y from 2 to 9.
        /// </summary>
        public IOverlayRange getOverlayRange(
            double? startX = null,
            double? endX = null,
            double? startY = null,
            double? endY = null
        )
        {
            _OverlayRange res = new _OverlayRange();

            // Stays true until an item contributes a point, so the first such item seeds the
            // result and later items can only widen it.
            bool first = true;

            List<ITrendlineCartesianOverlayItemView> itemViews = this._overlayView._itemViews().asArray<ITrendlineCartesianOverlayItemView>();
            for (int i = 0; i < itemViews.Count; i++)
            {
                ITrendlineCartesianOverlayItemView itemView = itemViews.get(i);
                List<double> xs = itemView._xs();
                List<double> ys = itemView._ys();

                // Items with missing or empty coordinates add nothing. X and y lists of different
                // lengths are an error instead.
                if (xs == null || ys == null)
                    continue;

                if (xs.Count == 0 || ys.Count == 0)
                    continue;

                if (xs.Count != ys.Count)
                {
                    throw new RuntimeError(ErrorCode.NotEqual, xs.Count, ys.Count);
                }

                double? maxX = null;
                double? minX = null;
                double? maxY = null;
                double? minY = null;

                for (int j = 0; j < xs.Count; j++)
                {
                    double x = xs.get(j);
                    double y = ys.get(j);

                    if (startX > x)
                        continue;

                    if (endX < x)
                        continue;

                    if (startY > y)
                        continue;

                    if (endY < y)
                        continue;

                    maxX = (maxX == null) ? x : Math.max(maxX, x);
                    minX = (minX == null) ? x : Math.min(minX, x);
                    maxY = (maxY == null) ? y : Math.max(maxY, y);
                    minY = (minY == null) ? y : Math.min(minY, y);
                }

                // All four bounds are set together, so this is false only when every point of the
                // item fell outside the window.
                if (maxX != null && minX != null && maxY != null && minY != null)
                {
                    if (first)
                    {
                        res.maxX = maxX;
                        res.minX = minX;
                        res.minY = minY;
                        res.maxY = maxY;

                        first = false;

                        continue;
                    }

                    res.maxX = Math.max(res.maxX, maxX);
                    res.minX = Math.min(res.minX, minX);
                    res.maxY = Math.max(res.maxY, maxY);
                    res.minY = Math.min(res.minY, minY);
                }
            }

            return res;
        }

        public _CartesianTrendlineOverlayRangePolicy(ITrendlineCartesianOverlayView overlayView)
        {
            this._overlayView = overlayView;
        }
    }
}

/*
 * Computes the x/y bounding box of the trendline points of every item in an overlay view,
 * optionally limited to a window given by the four bounds. For each item the xs and ys lists are
 * paired by index, points outside any given bound are skipped, and that item's own minimum and
 * maximum are found. Each item's extremes are then merged into one running range. Items with no
 * data, or with no point inside the window, add nothing; if no item adds anything, the returned
 * _OverlayRange is left as it was constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrendlineOverlayRangePolicy : IOverlayRangePolicy
    {
        readonly ITrendlineCartesianOverlayView _overlayView;
        public IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null, double? endY = null)
        {
            _OverlayRange rangeInfo = new _OverlayRange();
            // Marks that no item has contributed yet, so the first contributing item's bounds are
            // copied in as they are rather than compared with the range's starting fields.
            var notSet = true;
            List<double> xs;
            List<double> ys;
            double? tempMaxX = null;
            double? tempMinX = null;
            double? tempMinY = null;
            double? tempMaxY = null;
            double x;
            double y;
            var overlayItems = _overlayView._itemViews().asArray();
            for (int itemIndex = 0; itemIndex < overlayItems.Count; itemIndex++)
            {
                ITrendlineCartesianOverlayItemView overlayItem = overlayItems[itemIndex];
                xs = overlayItem._xs();
                ys = overlayItem._ys();
                if ((xs == null) || (ys == null) || (xs.Count == 0) || (ys.Count == 0))
                {
                    continue;
                }
                // Pairing points by index needs equal lengths, so a mismatch throws instead of
                // silently dropping the unpaired points.
                if (xs.Count != ys.Count)
                {
                    throw new RuntimeError(ErrorCode.NotEqual, xs.Count, ys.Count);
                }
                // Reset for each item so that the null check after the loop reflects only this
                // item's points.
                tempMaxX = null;
                tempMinX = null;
                tempMinY = null;
                tempMaxY = null;
                for (int pointIndex = 0; pointIndex < xs.Count; pointIndex++)
                {
                    x = xs[pointIndex];
                    y = ys[pointIndex];
                    // Bounds are inclusive and a null bound leaves that side open; with startX = 2
                    // and endX = 5, a point at x = 5 is kept and one at x = 6 is skipped.
                    if (startX != null && x < startX)
                    {
                        continue;
                    }
                    if (endX != null && x > endX)
                    {
                        continue;
                    }
                    if (startY != null && y < startY)
                    {
                        continue;
                    }
                    if (endY != null && y > endY)
                    {
                        continue;
                    }

                    tempMaxX = tempMaxX == null ? x : max(tempMaxX, x);
                    tempMinX = tempMinX == null ? x : min(tempMinX, x);
                    tempMaxY = tempMaxY == null ? y : max(tempMaxY, y);
                    tempMinY = tempMinY == null ? y : min(tempMinY, y);
                }
                // All four values are set together, so this only skips items whose every point
                // fell outside the window.
                if (tempMaxX == null || tempMaxY == null || tempMinY == null || tempMinX == null) continue;
                if (notSet)
                {
                    rangeInfo.maxX = tempMaxX;
                    rangeInfo.minX = tempMinX;
                    rangeInfo.minY = tempMinY;
                    rangeInfo.maxY = tempMaxY;
                    notSet = false;
                }
                else
                {
                    // Widens the running range: an existing x range of 1..4 merged with an item
                    // range of 0..3 becomes 0..4.
                    rangeInfo.maxX = max(rangeInfo.maxX, tempMaxX);
                    rangeInfo.minX = min(rangeInfo.minX, tempMinX);
                    rangeInfo.maxY = max(rangeInfo.maxY, tempMaxY);
                    rangeInfo.minY = min(rangeInfo.minY, tempMinY);
                }
            }
            return rangeInfo;
        }
        public _CartesianTrendlineOverlayRangePolicy(ITrendlineCartesianOverlayView overlayView){this._overlayView = overlayView;}
    }
}

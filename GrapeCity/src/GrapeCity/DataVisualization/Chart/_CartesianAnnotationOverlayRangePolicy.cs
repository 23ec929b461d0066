/*
 * Computes the bounding X and Y range of the points in an overlay view's Cartesian annotation
 * items, optionally limited to a window. Each item supplies parallel X and Y lists that are walked
 * pair by pair. Pairs outside the window are dropped, and X and Y extremes are tracked separately.
 * For example, with startX = 2 and points (1,5), (3,2), (2,9), the first point is excluded, (3,2)
 * seeds both ranges, and (2,9) lowers minX to 2 and raises maxY to 9, giving X [2,3] and Y [2,9].
 */
using System;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianAnnotationOverlayRangePolicy : IOverlayRangePolicy
    {
        /// <summary>
        /// Overlay whose annotation items are scanned on every call.
        /// </summary>
        ICartesianAnnotationOverlayView _overlayView;
        public IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null, double? endY = null)
        {
            var overlayRange = new _OverlayRange();
            foreach (var overlayItemView in _overlayView._getAnnotationOverlayItemViews())
            {
                // Items of other kinds contribute nothing to the range.
                if (!(overlayItemView is ICartesianOverlayItemView))
                {
                    continue;
                }

                var annotationItemView = overlayItemView as ICartesianAnnotationOverlayItemView;
                var xs = annotationItemView._xs();
                var ys = annotationItemView._ys();

                // Items without coordinates are skipped rather than treated as empty.
                if (xs is null || ys is null)
                {
                    continue;
                }

                // X and Y are read as pairs by index, so lists of different lengths are an error
                // that reports both counts.
                if (xs.Count != ys.Count)
                {
                    throw new RuntimeError(ErrorCode.NotEqual, new object[] { xs.Count, ys.Count });
                }

                for (var i = 0; i < xs.Count; ++i)
                {
                    var x = xs.get(i);
                    var y = ys.get(i);
                    // A null bound leaves that side open; bounds are inclusive, so a point exactly
                    // on a bound is kept.
                    if ((startX is not null && x < startX) ||
                        (endX is not null && x > endX) ||
                        (startY is not null && y < startY) ||
                        (endY is not null && y > endY))
                    {
                        continue;
                    }

                    if (!Functions.isNaN(x))
                    {
                        // The first accepted X sets both ends; because maxX is always set with
                        // minX, the fallback to 0 is never reached.
                        if (overlayRange.minX is null)
                        {
                            overlayRange.minX = x;
                            overlayRange.maxX = x;
                        }
                        else if (x > (overlayRange.maxX ?? 0))
                        {
                            overlayRange.maxX = x;
                        }
                        else if (x < overlayRange.minX)
                        {
                            overlayRange.minX = x;
                        }
                    }

                    // A NaN Y skips only the Y update; the X of the same pair has already been
                    // counted if it is a number.
                    if (Functions.isNaN(y))
                    {
                        continue;
                    }

                    if (overlayRange.minY is null)
                    {
                        overlayRange.minY = y;
                        overlayRange.maxY = y;
                    }
                    else if (y > (overlayRange.maxY ?? 0))
                    {
                        overlayRange.maxY = y;
                    }
                    else if (y < overlayRange.minY)
                    {
                        overlayRange.minY = y;
                    }
                }
            }
            // If no pair qualifies, the range is returned as constructed with its bounds unset.
            return overlayRange;
        }
        public _CartesianAnnotationOverlayRangePolicy(ICartesianAnnotationOverlayView overlayView)
        {
            this._overlayView = overlayView;
        }
    }
}

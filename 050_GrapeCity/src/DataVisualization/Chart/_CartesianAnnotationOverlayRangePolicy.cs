/*
 * Computes the bounding box of the points of the cartesian annotation items in an overlay,
 * optionally limited to a window of x and y bounds. The policy keeps the overlay view passed to
 * its constructor. Each getOverlayRange call walks that view's item views afresh and folds every
 * accepted point into a new _OverlayRange. An axis that receives no usable value is never assigned
 * in the result.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianAnnotationOverlayRangePolicy : IOverlayRangePolicy
    {
        private readonly ICartesianAnnotationOverlayView _overlayView;
        #region public methods
        /// <summary>
        /// Each bound is inclusive, and a null bound leaves that side open. Example: points (1,5),
        /// (3,2) and (NaN,7) with startY 3. The point (3,2) is dropped; (1,5) sets x to 1..1 and y
        /// to 5..5; (NaN,7) widens y to 5..7 while x stays 1..1.
        /// </summary>
        public IOverlayRange getOverlayRange(double? startX = default(double?), double? endX = default(double?), double? startY = default(double?), double? endY = default(double?))
        {
            _OverlayRange range = new _OverlayRange();
            foreach (IAnnotationOverlayItemView itemView in _overlayView._getAnnotationOverlayItemViews())
            {
                // Items whose view is not an ICartesianOverlayItemView are skipped without error.
                if (itemView as ICartesianOverlayItemView != null)
                {
                    ICartesianAnnotationOverlayItemView cartesianItemView = itemView as ICartesianAnnotationOverlayItemView;
                    List<double> listX = cartesianItemView._xs(), listY = cartesianItemView._ys();
                    // An item missing either coordinate list adds nothing, but the scan goes on to
                    // the next item.
                    if (listX == null || listY == null)
                    {
                        continue;
                    }
                    // x and y are paired by index, so lists of different lengths throw a
                    // RuntimeError carrying both counts.
                    if (listX.Count != listY.Count)
                    {
                        throw new RuntimeError(ErrorCode.NotEqual, listX.Count, listY.Count);
                    }
                    for (int i = 0; i < listX.Count; i++)
                    {
                        double xValue = listX[i], yValue = listY[i];
                        // A NaN coordinate fails every comparison, so it passes these bound
                        // checks; the NaN tests below deal with it.
                        if (startX != null && xValue < startX)
                        {
                            continue;
                        }
                        if (endX != null && xValue > endX)
                        {
                            continue;
                        }
                        if (startY != null && yValue < startY)
                        {
                            continue;
                        }
                        if (endY != null && yValue > endY)
                        {
                            continue;
                        }
                        // The x is added before the y is checked, so each axis can span a
                        // different set of points: a NaN x still lets its y count, and a NaN y
                        // still lets its x count.
                        if (!GrapeCity.DataVisualization.TypeScript.Functions.isNaN(xValue))
                        {
                            // The first accepted value sets both ends. After that, a value can
                            // move only one end, which is why the else-if is enough.
                            if (range.minX == null)
                            {
                                range.minX = xValue;
                                range.maxX = xValue;
                            }
                            else
                            {
                                double right = range.maxX ?? 0, left = range.minX ?? 0;
                                if (xValue > right)
                                {
                                    range.maxX = xValue;
                                }
                                else if (xValue < left)
                                {
                                    range.minX = xValue;
                                }
                            }
                        }
                        if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yValue))
                        {
                            continue;
                        }
                        if (range.minY == null)
                        {
                            range.minY = yValue;
                            range.maxY = yValue;
                        }
                        else
                        {
                            double top = range.maxY ?? 0, bottom = range.minY ?? 0;
                            if (yValue > top)
                            {
                                range.maxY = yValue;
                            }
                            else if (yValue < bottom)
                            {
                                range.minY = yValue;
                            }
                        }
                    }
                }
            }
            return range;
        }
        #endregion
        #region constructor
        public _CartesianAnnotationOverlayRangePolicy(ICartesianAnnotationOverlayView overlayView)
        {
            _overlayView = overlayView;
        }
        #endregion
    }
}

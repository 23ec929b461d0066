/*
 * Turns a rectangle and CSS-style border radii into a rounded outline polyline. Each corner radius
 * is resolved to pixels, with percentages taken of the width for horizontal radii and of the
 * height for vertical radii. All radii are then divided by one shared ratio, so adjacent radii
 * never overrun a side. _createPtsFromBorderRadiusRect drives the flow: it rejects empty input,
 * computes the ratio, scales the eight radii, and samples four straight edges and four quadratic
 * Bezier corners into x and y coordinate lists.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @hidden
     */
    public class _BorderRadiusExtension
    {
        /// <summary>
        /// Same conversion as _toPixel, then divided by the shared ratio; a ratio of 1 leaves the
        /// value unchanged.
        /// </summary>
        public static double _getCssPixelValueWithRatio(IValueOption option, double pixel, double ratio)
        {
            if (option.type == ValueOptionType.Percentage)
            {
                return option.value * pixel / ratio;
            }
            return option.value / ratio;
        }

        /// <summary>
        /// True when each of the two radius sets is either null or all zero.
        /// </summary>
        public static bool _isEmpty(IBorderRadiusOption borderRadius)
        {
            if ((borderRadius.horizontalRadius == null || _isValueEmpty(borderRadius.horizontalRadius)) && (borderRadius.verticalRadius == null || _isValueEmpty(borderRadius.verticalRadius)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool _isValueEmpty(IBorderRadiusValueOption value)
        {
            if (value == null) return true;

            // Only the numbers are checked, so a zero counts as empty whether it is a percentage
            // or a pixel value.
            if (value.topRight.value == 0 && value.topLeft.value == 0 && value.bottomRight.value == 0 && value.bottomLeft.value == 0) return true;
            return false;
        }

        /// <summary>
        /// Returns the largest factor by which a pair of adjacent radii exceeds its side, never
        /// below 1. For example, width 100 with top-left 80px and top-right 60px sums to 140,
        /// giving 1.4; dividing each radius by 1.4 yields about 57.1 and 42.9, which fill exactly
        /// 100.
        /// </summary>
        public static double _ratioOfConvertPercentageToPixel(IBorderRadiusOption value, double width, double height)
        {
            // Zero width or height is rejected here because both are used as divisors below.
            if (value == null || width == 0 || height == 0) throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { value, width, height });

            if (_isValueEmpty(value.horizontalRadius) && _isValueEmpty(value.verticalRadius)) throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { value });

            var tmpHeight = _toPixel(value.horizontalRadius.topLeft, width) + _toPixel(value.horizontalRadius.topRight, width);
            var tmpHeight2 = _toPixel(value.horizontalRadius.bottomLeft, width) + _toPixel(value.horizontalRadius.bottomRight, width);
            // The top and bottom pairs of horizontal radii are measured against the width, and the
            // left and right pairs of vertical radii against the height.
            var maxHorizontalSum = Max(width, Max(tmpHeight, tmpHeight2));

            var maxVerticalSum1 = _toPixel(value.verticalRadius.topLeft, height) + _toPixel(value.verticalRadius.bottomLeft, height);
            var maxVerticalSum2 = _toPixel(value.verticalRadius.topRight, height) + _toPixel(value.verticalRadius.bottomRight, height);
            var maxVerticalSum = Max(height, Max(maxVerticalSum1, maxVerticalSum2));

            return Max(1, Max(maxHorizontalSum / width, maxVerticalSum / height));
        }

        public static IPolyline _createPtsFromBorderRadiusRect(double x, double y, double w, double h, IBorderRadiusOption borderRadius, double size)
        {
            // Returns an empty polyline instead of throwing for missing radii or a degenerate
            // rectangle, both of which the ratio computation would reject.
            if (borderRadius == null || w == 0 || h == 0) return new _Polyline(new List<double>(), new List<double>());
            if (_isValueEmpty(borderRadius.horizontalRadius) && _isValueEmpty(borderRadius.verticalRadius)) return new _Polyline(new List<double>(), new List<double>());

            var ratio = _ratioOfConvertPercentageToPixel(borderRadius, w, h);
            var hrstl = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, w, ratio);
            var vrstl = _getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, h, ratio);

            var hrstr = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, w, ratio);
            var vrstr = _getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, h, ratio);

            var hrsbr = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, w, ratio);
            var vrsbr = _getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, h, ratio);

            var hrsbl = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, w, ratio);
            var vrsbl = _getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, h, ratio);

            var pathPointCoordX = new List<double>();
            var pathPointCoordY = new List<double>();

            // Gives one lerp size per segment, in the same order as pathX and pathY; the weights
            // passed are 1 for straight edges and 2 for corners.
            var flag = _CurveLerp._getAppropriateLerpSizes(size, new List<double> { 1, 2, 1, 2, 1, 2, 1, 2 });
            // Segments run top edge, top-right corner, right edge, bottom-right, bottom edge,
            // bottom-left, left edge, top-left. Each corner's Bezier control point is the
            // rectangle's own corner, and the last segment ends where the first begins, which
            // closes the outline.
            var pathX = new List<ICurveLerp>
            {
                new _LinearCurveLerp(x + hrstl, x + w - hrstr),
                new _QuadBezierCurveLerp(x + w - hrstr, x + w, x + w),
                new _LinearCurveLerp(x + w, x + w),
                new _QuadBezierCurveLerp(x + w, x + w, x + w - hrsbr),
                new _LinearCurveLerp(x + w - hrsbr, x + hrsbl),
                new _QuadBezierCurveLerp(x + hrsbl, x, x),
                new _LinearCurveLerp(x, x),
                new _QuadBezierCurveLerp(x, x, x + hrstl)
            };
            var pathY = new List<ICurveLerp>
            {
                new _LinearCurveLerp(y, y),
                new _QuadBezierCurveLerp(y, y, y + vrstr),
                new _LinearCurveLerp(y + vrstr, y + h - vrsbr),
                new _QuadBezierCurveLerp(y + h - vrsbr, y + h, y + h),
                new _LinearCurveLerp(y + h, y + h),
                new _QuadBezierCurveLerp(y + h, y + h, y + h - vrsbl),
                new _LinearCurveLerp(y + h - vrsbl, y + vrstl),
                new _QuadBezierCurveLerp(y + vrstl, y, y)
            };
            // The x and y lerps at the same index are sampled with the same size, pairing each
            // segment's x and y values.
            for (int index = 0; index < 8; index++)
            {
                ArrayExtension.push(pathPointCoordX, ArrayExtension.toArray(_CurveLerp._lerpBy(pathX[index], flag[index])));
                ArrayExtension.push(pathPointCoordY, ArrayExtension.toArray(_CurveLerp._lerpBy(pathY[index], flag[index])));
            }
            return new _Polyline(pathPointCoordX, pathPointCoordY);
        }

        private static double _toPixel(IValueOption a, double b)
        {
            if (a.type == ValueOptionType.Percentage)
            {
                return a.value * b;
            }
            return a.value;
        }
    }
}

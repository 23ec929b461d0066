/*
 * Turns a rectangle with per-corner border radii into a sampled outline polyline.
 * _createPtsFromBorderRadiusRect first rejects null, zero-sized or all-zero input. It then gets
 * one shared ratio from _ratioOfConvertPercentageToPixel and converts each corner's horizontal and
 * vertical radius to pixels with it. Finally it samples eight straight and curved segments into
 * parallel x and y lists.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BorderRadiusExtension
    {
        /// <summary>
        /// Percentage values are multiplied by the pixel dimension before dividing by ratio; for
        /// example, value 0.25, pixel 200 and ratio 1 give 50. Other values are only divided by
        /// ratio.
        /// </summary>
        public static double _getCssPixelValueWithRatio(IValueOption option, double pixel, double ratio) 
        {
            if (option.type == ValueOptionType.Percentage)
            {
                return option.value * pixel / ratio;
            }
            return option.value / ratio;
        }
        public static bool _isEmpty(IBorderRadiusOption borderRadius) 
        {
            if (!_isValueEmpty(borderRadius.horizontalRadius))
                return false;
            if (!_isValueEmpty(borderRadius.verticalRadius))
                return false;
            return true;
        }
        /// <summary>
        /// Only the four corner values are checked, not their types, so a null value or four zero
        /// corners count as empty.
        /// </summary>
        public static bool _isValueEmpty(IBorderRadiusValueOption value) 
        {
            if (value == null)
                return true;
            if (value.topRight.value != 0)
                return false;
            if (value.topLeft.value != 0)
                return false;
            if (value.bottomRight.value != 0)
                return false;
            if (value.bottomLeft.value != 0)
                return false;
            return true;

        }
        /// <summary>
        /// Each invalid case throws instead of returning a default, so callers must check for null,
        /// zero width or height, and empty radii first, as _createPtsFromBorderRadiusRect does. The
        /// zero-size checks also guard the divisions by width and height at the end.
        /// </summary>
        public static double _ratioOfConvertPercentageToPixel(IBorderRadiusOption value, double width, double height) 
        {
            if (value == null)
                throw new RuntimeError(ErrorCode.InvalidArgument, value, width, height);
            if (width == 0)
                throw new RuntimeError(ErrorCode.InvalidArgument, value, width, height);
            if (height == 0)
                throw new RuntimeError(ErrorCode.InvalidArgument, value, width, height);
            if (_isEmpty(value))
                throw new RuntimeError(ErrorCode.InvalidArgument, value);
            // Horizontal radii are summed along each horizontal edge: the top corners here and the
            // bottom corners on the next line. Vertical radii are summed the same way down the
            // left and right edges.
            var xs = _getXsSumForSide(value.horizontalRadius.topLeft, width) + _getXsSumForSide(value.horizontalRadius.topRight, width);
            var xsSum = _getXsSumForSide(value.horizontalRadius.bottomLeft, width) + _getXsSumForSide(value.horizontalRadius.bottomRight, width);
            var xMax = Math.b(width, Math.b(xs, xsSum));

            var ys = _getXsSumForSide(value.verticalRadius.topLeft, height) + _getXsSumForSide(value.verticalRadius.bottomLeft, height);
            var ysSum = _getXsSumForSide(value.verticalRadius.topRight, height) + _getXsSumForSide(value.verticalRadius.bottomRight, height);
            var yMax = Math.b(height, Math.b(ys, ysSum));

            return Math.b(1, Math.b(xMax / width, yMax / height));
        }

        public static IPolyline _createPtsFromBorderRadiusRect(double x, double y, double w, double h, IBorderRadiusOption borderRadius, double size) {
            if (borderRadius == null)
                return new _Polyline(new List<double>(), new List<double>());
            if(w==0)
                return new _Polyline(new List<double>(), new List<double>());
            if(h==0)
                return new _Polyline(new List<double>(), new List<double>());
            if (_isValueEmpty(borderRadius.horizontalRadius) && _isValueEmpty(borderRadius.verticalRadius))
                return new _Polyline(new List<double>(), new List<double>());

            // Every corner is divided by this same ratio, so all radii scale by one factor.
            var ratio = _ratioOfConvertPercentageToPixel(borderRadius, w, h);
            var topLeftX = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.topLeft, w, ratio);
            var topLeftY = _getCssPixelValueWithRatio(borderRadius.verticalRadius.topLeft, h, ratio);
            var topRightX = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.topRight, w, ratio);
            var topRightY = _getCssPixelValueWithRatio(borderRadius.verticalRadius.topRight, h, ratio);
            var bottomRightX = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomRight, w, ratio);
            var bottomRightY = _getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomRight, h, ratio);
            var bottomLeftX = _getCssPixelValueWithRatio(borderRadius.horizontalRadius.bottomLeft, w, ratio);
            var bottomLeftY = _getCssPixelValueWithRatio(borderRadius.verticalRadius.bottomLeft, h, ratio);

            var xList = new List<double>();
            var yList = new List<double>();

            // The weight list alternates 1 for the straight edges and 2 for the corners, in the
            // same order as the segments below. The result supplies the sample count for each
            // segment.
            var cnts = _CurveLerp._getAppropriateLerpSizes(size, new List<double>() { 1, 2, 1, 2, 1, 2, 1, 2 });
            // The segments run clockwise, starting at the top edge after the top-left corner. Each
            // quadratic Bezier uses the rectangle's true corner as its middle point, so the curve
            // bends toward that corner.
            var xLines = new List<ICurveLerp>()
            {
                //right top
                new _LinearCurveLerp(x+topLeftX, x+w-topRightX),//line 1
                new _QuadBezierCurveLerp(x+w-topRightX, x+w, x+w),
                //right bot
                new _LinearCurveLerp(x+w, x+w),//line 2
                new _QuadBezierCurveLerp(x+w, x+w, x+w-bottomRightX),
                new _LinearCurveLerp(x+w-bottomRightX, x+bottomLeftX),//line 3
                new _QuadBezierCurveLerp(x+bottomLeftX, x, x),
                //left
                new _LinearCurveLerp(x, x), //line 4
                new _QuadBezierCurveLerp(x, x, x+topLeftX)
            };
            var yLines = new List<ICurveLerp>()
            {
                //right top
                new _LinearCurveLerp(y, y), //line 1
                new _QuadBezierCurveLerp(y, y, y+topRightY),
                new _LinearCurveLerp(y+topRightY, y+h-bottomRightY), //line 2
                new _QuadBezierCurveLerp(y+h-bottomRightY, y+h, y+h),
                //bottom
                new _LinearCurveLerp(y+h, y+h), //line 3
                new _QuadBezierCurveLerp(y+h, y+h, y+h-bottomLeftY),
                //left
                new _LinearCurveLerp(y+h-bottomLeftY, y+topLeftY), //line 4
                new _QuadBezierCurveLerp(y+topLeftY, y, y)
            };
            // The index i matches an x segment with its y segment and its sample count. Samples
            // are appended segment by segment, so xList and yList stay aligned point by point.
            // This loop needs both segment lists and cnts to have at least eight entries.
            for (var i = 0; i < 8; i++)
            {
                xList.push(_CurveLerp._lerpBy(xLines.@get(i), cnts.@get(i)).toArray());
                yList.push(_CurveLerp._lerpBy(yLines.@get(i), cnts.@get(i)).toArray());
            }

            return new _Polyline(xList, yList);
        }
        /// <summary>
        /// Percentage values are multiplied by the dimension, so a Percentage of 0.5 with b = 100
        /// gives 50; other values are returned as they are.
        /// </summary>
        private static double _getXsSumForSide(IValueOption a, double b) 
        {
            if (a.type == ValueOptionType.Percentage)
            {
                return (double) a.value * b;
            }
            return (double)a.value;
        }
    }
}

/*
 * Derives new chart colors from existing ones and turns gradients into CSS gradient strings.
 * Colors arrive as IColor variants: plain CSS colors, linear or radial gradients, and patterns,
 * and each public method branches on the variant. The adjusting methods parse each CSS color
 * string with _NativeColorUtility into a native color, change it, and write it back with _toCss.
 * Gradients are rebuilt stop by stop with each stop offset kept, while patterns are not adjusted
 * and yield null. _toCssString relies on the private helpers below for stop lists, center
 * positions and radial extent keywords; every member is static and no state is shared.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorUtility
    {
        /// <summary>
        /// Null counts as transparent and CSS colors defer to the string check, while gradients and
        /// patterns are never treated as transparent; any other IColor implementation throws
        /// InvalidArgument.
        /// </summary>
        public static bool _isTransparent(IColor color)
        {
            if (color is ICssColor)
                return _Utility._isStringColorTransparent((color as ICssColor).color);
            else if (color == null)
                return true;
            else if (color is IPatternColor)
                return false;
            else if (color is ILinearGradientColor)
                return false;
            else if (color is IRadialGradientColor)
                return false;
            else
                throw new RuntimeError(ErrorCode.InvalidArgument);
        }

        /// <summary>
        /// Makes a two-stop gradient from one CSS color by keeping its hue, saturation and alpha
        /// and replacing only the lightness, with minLightness at offset 0 and maxLightness at
        /// offset 1; an unparsable color string gives null instead of throwing.
        /// </summary>
        public static ILinearGradientColor _buildLinearGradientColorByLightnessRange(ICssColor cssColor, double minLightness, double maxLightness, Orientation orientation)
        {
            var nativeColor = _NativeColorUtility._buildNativeColor(cssColor.color);
            if (nativeColor == null)
                return null;
            var hslaNativeColor = _NativeColorUtility._toHsla(nativeColor);
            var minHslaNativeColor = new _HslaNativeColor(hslaNativeColor._hue, hslaNativeColor._saturation, minLightness, hslaNativeColor._alpha);
            var maxHslaNativeColor = new _HslaNativeColor(hslaNativeColor._hue, hslaNativeColor._saturation, maxLightness, hslaNativeColor._alpha);
            var colorStops = new List<IColorStop>() {
                new _ColorStop(_NativeColorUtility._toRgbaFromHsla(minHslaNativeColor)._toCss(), 0),
                new _ColorStop(_NativeColorUtility._toRgbaFromHsla(maxHslaNativeColor)._toCss(), 1)
            };
            // Horizontal orientation builds the gradient at 90 degrees, and any other orientation
            // uses 360.
            if (orientation == Orientation.horizontal)
                return _LinearGradientColor._fromDegree(90, colorStops);
            else
                return _LinearGradientColor._fromDegree(360, colorStops);
        }

        /// <summary>
        /// Null input and pattern colors give null, while an unparsable CSS color or gradient stop
        /// throws InvalidArgument, so callers must handle both outcomes.
        /// </summary>
        public static IColor _buildColorByTint(IColor color, double tint)
        {
            if (color == null)
            {
                return null;
            }
            if (color is ICssColor)
            {
                var nativeColor = _NativeColorUtility._buildNativeColor((color as ICssColor).color);
                if (nativeColor == null)
                    throw new RuntimeError(ErrorCode.InvalidArgument, color);
                return new _CssColor(_NativeColorUtility._tint(nativeColor, tint)._toCss());
            }
            if (color is ILinearGradientColor)
            {
                var linearGradientColor = color as ILinearGradientColor;
                var newColorStops = new List<IColorStop>();
                foreach (var colorStop in linearGradientColor.colorStops)
                {
                    var oldNativeColor = _NativeColorUtility._buildNativeColor(colorStop.color);
                    if (oldNativeColor == null)
                        throw new RuntimeError(ErrorCode.InvalidArgument, linearGradientColor);
                    // For gradient stops the tint amount is scaled by the stop's own alpha, unlike
                    // the plain CSS branch above: a stop with alpha 0.5 and tint 0.4 is tinted by
                    // 0.2.
                    var newNativeColor = _NativeColorUtility._tint(oldNativeColor, oldNativeColor._alpha * tint);
                    newColorStops.push(
                        new _ColorStop(
                            newNativeColor._toCss(),
                            colorStop.stop
                        )
                    );
                }
                // The rebuilt stop list goes to _cloneWithColorStops together with the source cast
                // to the concrete _LinearGradientColor type.
                return _LinearGradientColor._cloneWithColorStops(color as _LinearGradientColor, newColorStops);
            }
            if (color is IPatternColor)
            {
                return null;
            }
            if (color is IRadialGradientColor)
            {
                var radialGradientColor = color as IRadialGradientColor;
                var colorStops = new List<IColorStop>();
                foreach (var colorStop in radialGradientColor.colorStops)
                {
                    var oldNativeColor = _NativeColorUtility._buildNativeColor(colorStop.color);
                    if (oldNativeColor == null)
                        throw new RuntimeError(ErrorCode.InvalidArgument, radialGradientColor);
                    var newNativeColor = _NativeColorUtility._tint(oldNativeColor, oldNativeColor._alpha * tint);
                    colorStops.push(
                        new _ColorStop(
                            newNativeColor._toCss(),
                            colorStop.stop
                        )
                    );
                }
                // Only center, radius, focus and focusRadius are carried over from the source,
                // together with the retinted stops.
                return new _RadialGradientColor(radialGradientColor.center, radialGradientColor.radius, radialGradientColor.focus, radialGradientColor.focusRadius, colorStops);
            }
            throw new RuntimeError(ErrorCode.InvalidArgument, color);
        }

        /// <summary>
        /// Alpha is multiplied rather than replaced, so a color at alpha 0.8 adjusted with 0.5 ends
        /// at 0.4. Nulls, patterns and unparsable input behave as in _buildColorByTint.
        /// </summary>
        public static IColor _buildColorByAlpha(IColor color, double alpha)
        {
            if (color == null)
                return null;
            if (color is ICssColor)
            {
                var nativeColor = _NativeColorUtility._buildNativeColor((color as ICssColor).color);
                if (nativeColor == null)
                    throw new RuntimeError(ErrorCode.InvalidArgument, color);
                nativeColor._alpha *= alpha;
                return new _CssColor(nativeColor._toCss());
            }
            if (color is ILinearGradientColor)
            {
                var linearGradientColor = color as ILinearGradientColor;
                var newColorStops = new List<IColorStop>();
                foreach (var colorStop in linearGradientColor.colorStops)
                {
                    var oldNativeColor = _NativeColorUtility._buildNativeColor(colorStop.color);
                    if (oldNativeColor == null)
                        throw new RuntimeError(ErrorCode.InvalidArgument, linearGradientColor);
                    // Each stop's own alpha is scaled, so stops with different opacities keep
                    // their ratio to each other.
                    oldNativeColor._alpha *= alpha;
                    newColorStops.push(
                        new _ColorStop(
                            oldNativeColor._toCss(),
                            colorStop.stop
                        )
                    );
                }
                return _LinearGradientColor._cloneWithColorStops(color as _LinearGradientColor, newColorStops);
            }
            if (color is IPatternColor)
            {
                return null;
            }
            if (color is IRadialGradientColor)
            {
                var radialGradientColor = color as IRadialGradientColor;
                var colorStops = new List<IColorStop>();
                foreach (var colorStop in radialGradientColor.colorStops)
                {
                    var oldNativeColor = _NativeColorUtility._buildNativeColor(colorStop.color);
                    if (oldNativeColor == null)
                        throw new RuntimeError(ErrorCode.InvalidArgument, radialGradientColor);
                    oldNativeColor._alpha *= alpha;
                    colorStops.push(
                        new _ColorStop(
                            oldNativeColor._toCss(),
                            colorStop.stop
                        )
                    );
                }
                return new _RadialGradientColor(radialGradientColor.center, radialGradientColor.radius, radialGradientColor.focus, radialGradientColor.focusRadius, colorStops);
            }
            throw new RuntimeError(ErrorCode.InvalidArgument, color);
        }

        /// <summary>
        /// Normalizes a color string by parsing and reserializing it, and returns null when it
        /// cannot be parsed. Without a factor the alpha is left as parsed.
        /// </summary>
        public static string _toStringColor(string color, double? alphaFactor = null)
        {
            var nativeColor = _NativeColorUtility._buildNativeColor(color);
            if (nativeColor == null)
            {
                return null;
            }
            if ((alphaFactor == null))
            {
                return nativeColor._toCss();
            }
            // The factor scales the parsed alpha: alpha 0.6 with factor 0.5 gives 0.3.
            nativeColor._alpha = nativeColor._alpha * _NativeExtension._toNonNullNumber(alphaFactor, 1);
            return nativeColor._toCss();
        }

        /// <summary>
        /// CSS colors are returned verbatim. Linear gradients are rendered only when their units
        /// are objectBoundingBox, and other linear gradients, patterns and null give null.
        /// </summary>
        public static string _toCssString(IColor color)
        {
            if (color is ICssColor)
            {
                return (color as ICssColor).color;
            }
            else if ((color is ILinearGradientColor) &&
                    ((color as ILinearGradientColor).gradientUnits == _NumberUnit.objectBoundingBox))
            {
                var linearGradientColor = color as ILinearGradientColor;
                var decimalDigitCount = 3;
                // The endpoint pairs x1,y1 and x2,y2 are turned into a single CSS angle, printed
                // with three decimals below.
                var degree = _GradientColorUtility._position2degree(new List<double>() { linearGradientColor.x1, linearGradientColor.y1, linearGradientColor.x2, linearGradientColor.y2 });
                var colorStops = stopsToString(linearGradientColor.colorStops);
                return "linear-gradient(" + degree.toFixed(decimalDigitCount) + "deg," + colorStops + ")";
            }
            else if (color is IRadialGradientColor)
            {
                var radialGradientColor = color as IRadialGradientColor;
                // The extent keyword comes from comparing the radius with the distances from the
                // center to the box's sides and corners.
                var extent = extentToString(radialGradientColor.center, radialGradientColor.radius);
                var position = pointToString(radialGradientColor.center);
                var colorStops = stopsToString(radialGradientColor.colorStops);
                return "radial-gradient(" + extent + " at " + position + "," + colorStops + ")";
            }
            return null;
        }

        /// <summary>
        /// Turns stop offsets from fractions into percentages joined by commas, so stops (red, 0)
        /// and (blue, 0.25) give "red 0%,blue 25%"; an empty list gives an empty string.
        /// </summary>
        static string stopsToString(List<IColorStop> stops)
        {
            string resStr = "";
            for (var i = 0; i < stops.Count; i++)
            {
                if (i != 0)
                    resStr += ",";
                var color = stops.get(i).color;
                var stop = (stops.get(i).stop * 100).toString() + "%";
                resStr += color + " " + stop;
            }
            return resStr;
        }

        /// <summary>
        /// Coordinates are fractions of the bounding box; the exact middle (0.5, 0.5) becomes the
        /// CSS keyword "center", and otherwise (0.25, 0.75) gives "25% 75%".
        /// </summary>
        static string pointToString(IPoint point)
        {
            var x = point.x * 100;
            var y = point.y * 100;
            if (x == 50 && y == 50)
            {
                return "center";
            }
            var xStr = x.toString() + "%";
            var yStr = y.toString() + "%";
            return xStr + " " + yStr;
        }

        /// <summary>
        /// Works in unit-box coordinates and tests the keywords in a fixed order, so the first
        /// match wins on a tie and a radius matching none gives null. For center (0.25, 0.5):
        /// horizontal 0.25, vertical 0.5, closest side 0.25, closest corner about 0.559, farthest
        /// side 0.75, farthest corner about 0.901.
        /// </summary>
        static string extentToString(IPoint center, double radius)
        {
            double x = center.x, y = center.y;
            var horizontalRadius = Math.min(x, 1 - x);
            var verticalRadius = Math.min(y, 1 - y);
            var closestSideRadius = Math.min(horizontalRadius, verticalRadius);
            if (equal(radius, closestSideRadius))
                return "closest-side";
            double closestCornerRadius = Math.sqrt(horizontalRadius * horizontalRadius + verticalRadius * verticalRadius);
            if (equal(radius, closestCornerRadius))
                return "closest-corner";
            // The larger of the complements is the distance to the farther side, since the smaller
            // distance on each axis is subtracted from the box width of 1.
            var farthestSideRadius = Math.max(1 - horizontalRadius, 1 - verticalRadius);
            if (equal(radius, farthestSideRadius))
                return "farthest-side";
            double farthestCornerRadius = Math.sqrt((1 - horizontalRadius) * (1 - horizontalRadius) + (1 - verticalRadius) * (1 - verticalRadius));
            if (equal(radius, farthestCornerRadius))
                return "farthest-corner";
            return null;
        }

        /// <summary>
        /// The absolute tolerance of 1e-10 lets radii that come from square roots match stored
        /// values despite floating-point rounding.
        /// </summary>
        private static bool equal(double a, double b)
        {
            double epsilon = 0.0000000001;
            if (Math.abs(a - b) < epsilon)
            {
                return true;
            }
            return false;
        }
    }
}

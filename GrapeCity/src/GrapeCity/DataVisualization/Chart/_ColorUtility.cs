/*
 * Derives and converts chart colors. The supported inputs are null, CSS strings, linear or radial
 * gradients and patterns. The public methods mostly follow one path: parse a CSS string with
 * _NativeColorUtility._buildNativeColor, change lightness, tint or alpha, then serialize back with
 * _toCss. Gradients go through that path once per color stop, and the result is rebuilt from the
 * new stops. _toCssString goes the other way and turns an IColor into CSS text. Its private
 * helpers format the color-stop list, the radial extent keyword and the center position.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ColorUtility
    {
        /*
          判断透明色
          
          2020/9/25
          */
        public static bool _isTransparent(IColor color)
        {
            // A null color counts as transparent. Only CSS colors are checked by their string;
            // gradients and patterns are never reported as transparent. Any other IColor
            // implementation throws InvalidArgument.
            switch (color)
            {
                case null:
                    return true;
                case ICssColor _:
                    return _Utility._isStringColorTransparent(((ICssColor) color).color);
                case ILinearGradientColor _:
                case IRadialGradientColor _:
                case IPatternColor _:
                    return false;
                default:
                    throw new RuntimeError(ErrorCode.InvalidArgument);
            }
        }

        /*
          按灰度比例生成线性渐变色
          
          2020/8/18
          */
        public static ILinearGradientColor _buildLinearGradientColorByLightnessRange(ICssColor cssColor,
            double minLightness, double maxLightness, Orientation orientation)
        {
            List<IColorStop> colorStops;
            // If the CSS string cannot be parsed, the method returns null before building any
            // stops.
            INativeColor color = _NativeColorUtility._buildNativeColor(cssColor.color);
            switch (color)
            {
                case null:
                    return null;
                default:
                    // Hue, saturation and alpha are kept from the source color, and only lightness
                    // is replaced. The result is a two-stop gradient: minLightness at stop 0 and
                    // maxLightness at stop 1. Each end is converted from HSLA back to RGBA so that
                    // _toCss can serialize it.
                    var hsla =
                        _NativeColorUtility._toHsla(color);
                    var minColor =
                        new _HslaNativeColor(hsla._hue, hsla._saturation, minLightness, hsla._alpha);
                    var maxColor =
                        new _HslaNativeColor(hsla._hue, hsla._saturation, maxLightness, hsla._alpha);
                    colorStops = new List<IColorStop>()
                    {
                        new _ColorStop(_NativeColorUtility._toRgbaFromHsla(minColor)._toCss(), 0),
                        new _ColorStop(_NativeColorUtility._toRgbaFromHsla(maxColor)._toCss(), 1)
                    };
                    break;
            }

            // Vertical orientation uses 90 degrees. Every other orientation value falls through to
            // 360.
            switch (true)
            {
                case true when Orientation.Vertical == orientation:
                    return _LinearGradientColor._fromDegree(90, colorStops);
                default:
                    return _LinearGradientColor._fromDegree(360, colorStops);
            }
        }

        /*
          按tint生成颜色
          
          2020/8/18
          */
        public static IColor _buildColorByTint(IColor color, double tint)
        {
            // Null returns null and a pattern color also returns null. An unparseable CSS string
            // or gradient stop throws InvalidArgument, and so does any other IColor type.
            switch (true)
            {
                case true when null == color:
                    return null;
                case true when color is ICssColor:
                    var cssColor = ((ICssColor) color);
                    var nativeCssColor = _NativeColorUtility._buildNativeColor(cssColor.color);
                    if (null == nativeCssColor)
                    {
                        throw new RuntimeError(ErrorCode.InvalidArgument, color);
                    }

                    // A CSS color is tinted with the raw tint value and wrapped in a new
                    // _CssColor, so the input object is not modified.
                    var tintColor = _NativeColorUtility._tint(nativeCssColor, tint);
                    return new _CssColor(tintColor._toCss());
                case true when color is ILinearGradientColor:
                    var linearColor = (ILinearGradientColor) color;
                    List<IColorStop> linearColorStops =
                        new List<IColorStop>();
                    // Each stop is parsed, tinted and re-serialized, and its stop position is
                    // kept. One bad stop color aborts the whole call with InvalidArgument.
                    foreach (var stop in linearColor.colorStops)
                    {
                        INativeColor nativeColor =
                            _NativeColorUtility._buildNativeColor(stop.color);
                        if (null == nativeColor)
                        {
                            throw new RuntimeError(ErrorCode.InvalidArgument, color);
                        }

                        // For gradient stops, the tint amount passed is the stop's own alpha times
                        // tint, not the tint value used for plain CSS colors.
                        var tintNativeColor =
                            _NativeColorUtility._tint(nativeColor,
                                nativeColor._alpha * tint);
                        (linearColorStops).push(new IColorStop[]
                        {
                            new _ColorStop(tintNativeColor._toCss(), stop.stop)
                        });
                    }

                    // Only the stop list is replaced. The other gradient settings are copied from
                    // the source by _cloneWithColorStops.
                    return _LinearGradientColor._cloneWithColorStops(
                        color as _LinearGradientColor, linearColorStops);
                case true when color is IRadialGradientColor:
                    var radialColor = ((IRadialGradientColor) color);
                    List<IColorStop> radialColorStops =
                        new List<IColorStop>();
                    foreach (var stop in radialColor.colorStops)
                    {
                        INativeColor nativeColor =
                            _NativeColorUtility._buildNativeColor(stop.color);
                        if (null == nativeColor)
                        {
                            throw new RuntimeError(ErrorCode.InvalidArgument, color);
                        }

                        var tintNativeColor =
                            _NativeColorUtility._tint(nativeColor,
                                nativeColor._alpha * tint);
                        (radialColorStops).push(new IColorStop[]
                        {
                            new _ColorStop(tintNativeColor._toCss(), stop.stop)
                        });
                    }

                    // The radial result keeps center, radius, focus and focusRadius from the
                    // source and uses the tinted stops.
                    return new _RadialGradientColor(radialColor.center, radialColor.radius, radialColor.focus,
                        radialColor.focusRadius, radialColorStops);
                case true when color is IPatternColor:
                    return null;
                default:
                    throw new RuntimeError(ErrorCode.InvalidArgument, color);
            }
        }

        /*
          按透明度改变颜色
          
          2020/8/18
          */
        public static IColor _buildColorByAlpha(IColor color, double alpha)
        {
            switch (true)
            {
                case true when null == color:
                    return null;
                case true when color is ICssColor:
                    var cssColor = ((ICssColor) color);
                    var tintColor = _NativeColorUtility._buildNativeColor(cssColor.color);
                    if (null == tintColor)
                    {
                        throw new RuntimeError(ErrorCode.InvalidArgument, color);
                    }

                    // Alpha is multiplied, not replaced. For example, an existing alpha of 0.8
                    // with alpha 0.5 gives 0.4. The native color is newly parsed from the string,
                    // so the source color is unchanged.
                    tintColor._alpha *= alpha;
                    return new _CssColor(tintColor._toCss());
                case true when color is ILinearGradientColor:
                    var linearColor = (ILinearGradientColor) color;
                    List<IColorStop> linearColorStops =
                        new List<IColorStop>();
                    // Each gradient stop gets the same alpha scaling as a plain CSS color and
                    // keeps its stop position.
                    foreach (var stop in linearColor.colorStops)
                    {
                        INativeColor? nativeColor =
                            _NativeColorUtility._buildNativeColor(stop.color);
                        if (null == nativeColor)
                        {
                            throw new RuntimeError(ErrorCode.InvalidArgument, color);
                        }

                        nativeColor._alpha *= alpha;
                        (linearColorStops).push(new IColorStop[]
                        {
                            new _ColorStop(nativeColor._toCss(), stop.stop)
                        });
                    }

                    return _LinearGradientColor._cloneWithColorStops(
                        color as _LinearGradientColor, linearColorStops);
                // Radial gradients are rebuilt with their geometry unchanged and only the stop
                // colors scaled.
                case true when color is IRadialGradientColor:
                    var radialColor = ((IRadialGradientColor) color);
                    List<IColorStop> radialColorStops =
                        new List<IColorStop>();
                    foreach (var stop in radialColor.colorStops)
                    {
                        INativeColor nativeColor =
                            _NativeColorUtility._buildNativeColor(stop.color);
                        if (null == nativeColor)
                        {
                            throw new RuntimeError(ErrorCode.InvalidArgument, color);
                        }

                        nativeColor._alpha *= alpha;
                        (radialColorStops).push(new IColorStop[]
                        {
                            new _ColorStop(nativeColor._toCss(), stop.stop)
                        });
                    }

                    return new _RadialGradientColor(radialColor.center, radialColor.radius, radialColor.focus,
                        radialColor.focusRadius, radialColorStops);
                // Patterns have no stop colors to scale, so null is returned instead of a modified
                // pattern.
                case true when color is IPatternColor:
                    return null;
                default:
                    throw new RuntimeError(ErrorCode.InvalidArgument, color);
            }
        }

        public static string? _toStringColor(string color, double? alphaFactor = null)
        {
            INativeColor? nativeColor = _NativeColorUtility._buildNativeColor(color);
            // An unparseable string yields null. Without alphaFactor, the parsed color is just
            // re-serialized in the form _toCss produces. With alphaFactor 0.5, an alpha of 1
            // becomes 0.5.
            switch (true)
            {
                case true when null == nativeColor:
                    return null;
                case true when !alphaFactor.HasValue:
                    return nativeColor._toCss();
            }

            nativeColor._alpha = nativeColor._alpha * _NativeExtension._toNonNullNumber(alphaFactor, 1);
            return nativeColor._toCss();
        }

        public static string? _toCssString(IColor color)
        {
            string colorString;
            ILinearGradientColor? linearColor;
            string direction;
            IRadialGradientColor? radialColor;
            // Null, unhandled IColor types and linear gradients whose units are not
            // ObjectBoundingBox all return null. CSS colors return their stored string as is.
            switch (true)
            {
                case true when null == color:
                    return null;
                case true when color is ICssColor:
                    return ((ICssColor) color).color;
                case true when color is ILinearGradientColor:
                {
                    linearColor = ((ILinearGradientColor) color);
                    if (GrapeCity.DataVisualization.Options.GradientUnits.ObjectBoundingBox != linearColor.gradientUnits)
                    {
                        return null;
                    }

                    var digits = 3;
                    // The x1, y1, x2 and y2 coordinates are turned into an angle by
                    // _position2degree. The angle is printed with three decimals before "deg".
                    double deg = _GradientColorUtility._position2degree((new List<double>()
                    {
                        linearColor.x1,
                        linearColor.y1,
                        linearColor.x2,
                        linearColor.y2
                    }));
                    var colorStops = get_colorStops(linearColor.colorStops);
                    return "linear-gradient(" + deg.toFixed(digits) + "deg," + colorStops + ")";
                }
                case true when color is IRadialGradientColor:
                {
                    radialColor = ((IRadialGradientColor) color);
                    // get_radii returns a CSS extent keyword only when the radius matches one of
                    // four computed distances. Otherwise it returns null, and the "at" clause is
                    // then written with no extent.
                    direction = get_radii(radialColor.center, radialColor.radius);
                    var position = get_position(radialColor.center);
                    var colorStops = get_colorStops(radialColor.colorStops);
                    if (null == direction)
                    {
                        return "radial-gradient( at " + position + "," + colorStops + ")";
                    }

                    return "radial-gradient(" + direction + " at " + position + "," + colorStops + ")";
                }
            }

            return null;
        }

        /// <summary>
        /// Builds "color pct%" pairs separated by commas, with no trailing comma. For example,
        /// stops red at 0 and blue at 1 give "red 0%,blue 100%". An empty list gives an empty
        /// string.
        /// </summary>
        private static string get_colorStops(List<IColorStop> colorStops)
        {
            var colorStopString = "";
            var n = colorStops.Count;
            for (var i = 0; i < n; ++i)
            {
                var color = colorStops[i].color;
                var stop = (colorStops[i].stop * 100.0).toString() + "%";
                colorStopString += color + " " + stop;
                if (i != n - 1)
                {
                    colorStopString += ",";
                }
            }

            return colorStopString;
        }

        /// <summary>
        /// Center and radius are treated as fractions of a unit box. horizontal and vertical are
        /// the distances to the nearer vertical and horizontal edges. Example with center (0.25,
        /// 0.5): horizontal 0.25, vertical 0.5, min 0.25 and closest about 0.559. The same center
        /// gives max 0.75 and farthest about 0.901.
        /// </summary>
        private static string get_radii(IPoint center, double radius)
        {
            var left = center.x;
            var right = 1.0 - center.x;
            var top = center.y;
            var bottom = 1.0 - center.y;
            var horizontal = Math.Min(left, right);
            var vertical = Math.Min(top, bottom);
            var min = Math.Min(horizontal, vertical);
            // The checks run in order, so the first match wins. With center (0.5, 0.5) and radius
            // 0.5, the result is "closest-side".
            if (isEqual(radius, min))
            {
                return "closest-side";
            }

            var closest = Math.sqrt(horizontal * horizontal + vertical * vertical);
            if (isEqual(radius, closest))
            {
                return "closest-corner";
            }

            // This value is the larger of 1 - horizontal and 1 - vertical. It is based on the
            // nearer-edge distances computed above.
            var max = Math.Max(1.0 - horizontal, 1.0 - vertical);
            if (isEqual(radius, max))
            {
                return "farthest-side";
            }

            var farthest = Math.sqrt((1.0 - horizontal) * (1.0 - horizontal) + (1.0 - vertical) * (1.0 - vertical));
            if (isEqual(radius, farthest))
            {
                return "farthest-corner";
            }

            return null;
        }

        /// <summary>
        /// The center is converted to percentages. Exactly (0.5, 0.5) gives "center", and (0.25,
        /// 0.5) gives "25% 50%".
        /// </summary>
        private static string get_position(IPoint center)
        {
            var x = center.x * 100.0;
            var y = center.y * 100.0;
            switch (true)
            {
                // This is an exact floating-point comparison, unlike the epsilon test used for
                // radii.
                case true when x == 50.0 && y == 50.0:
                    return "center";
                default:
                    var xs = x.toString() + "%";
                    var ys = y.toString() + "%";
                    return xs + " " + ys;
            }
        }

        /// <summary>
        /// Two values count as equal when they differ by less than 1e-10. This absorbs rounding
        /// from the square roots in get_radii.
        /// </summary>
        private static bool isEqual(double a, double b)
        {
            var epsilon = 0.0000000001;
            return Math.abs(a - b) < epsilon;
        }
    }
}

/*
 * Turns a gradient angle setting into degrees. The setting may be a side-or-corner keyword, a
 * number, or a numeric string. JSON null and unparseable input both fall back to the default value
 * supplied to the constructor. Unparseable input is also reported through _processError.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;

namespace GrapeCity.DataVisualization.Options
{
    public class _LinearGradientAngleOptionConverter : JsonConverter<double?>
    {
        /// <summary>
        /// This field holds the fallback angle used for null or invalid input. It is replaced by
        /// the constructor argument, so the initializer of 0 is only seen before construction
        /// finishes.
        /// </summary>
        private double _defaultValue = 0;
        public _LinearGradientAngleOptionConverter(bool strictMode, double defaultValue) : base(strictMode)
        {
            _defaultValue = defaultValue;
        }

        public override double? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return _defaultValue;
            // The keyword check runs before numeric parsing, so a string naming a
            // GradientSideOrCorner value becomes that direction's angle instead of being parsed as
            // a number.
            var enumValueOrNull = _AnyTypeExtension._toEnumValueOrNull(json, typeof(GradientSideOrCorner));
            if (enumValueOrNull != null)
                return _toAngleFromGradientSideOrCorner(_NativeExtension._enumValueToEnum<GradientSideOrCorner>(enumValueOrNull.Value, typeof(GradientSideOrCorner)));
            double angle = _parseNumberOrStringAsAngle(json);
            if (double.IsNaN(angle))
            {
                this._processError(json, ErrorCode.UnexpectedValue);
                return _defaultValue;
            }
            return angle;
        }

        /// <summary>
        /// Angles go clockwise from the top: ToRight is 90, ToBottom is 180 and ToLeftTop is 315.
        /// ToTop maps to 360 rather than 0. Any value not listed returns 0.
        /// </summary>
        public static double _toAngleFromGradientSideOrCorner(GradientSideOrCorner value)
        {
            switch (value)
            {
                case GradientSideOrCorner.ToBottom:
                    return 180;
                case GradientSideOrCorner.ToLeft:
                    return 270;
                case GradientSideOrCorner.ToLeftBottom:
                    return 225;
                case GradientSideOrCorner.ToLeftTop:
                    return 315;
                case GradientSideOrCorner.ToRightBottom:
                    return 135;
                case GradientSideOrCorner.ToRightTop:
                    return 45;
                case GradientSideOrCorner.ToRight:
                    return 90;
                case GradientSideOrCorner.ToTop:
                    return 360;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// A string goes through Functions.parseFloat and a number is read as a double. Every other
        /// kind returns NaN, which fromJson turns into an error report plus the default value.
        /// </summary>
        private double _parseNumberOrStringAsAngle(JsonElement json)
        {
            if (_JsonElementUtility._isString(json))
                return Functions.parseFloat(_JsonElementUtility._getAsString(json));
            if (_JsonElementUtility._isNumber(json))
                return _JsonElementUtility._getAsDouble(json);
            return double.NaN;
        }
    }
}

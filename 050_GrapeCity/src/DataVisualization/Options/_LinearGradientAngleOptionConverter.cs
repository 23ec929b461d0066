/*
 * Reads a linear gradient angle in degrees from JSON. Null gives the default supplied to the
 * constructor. A value that converts to a GradientSideOrCorner member is mapped to a fixed angle.
 * Otherwise a number is used as it is, and a string goes through Functions.parseFloat. If that
 * produces NaN, the value is reported as UnexpectedValue and the default is returned.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _LinearGradientAngleOptionConverter : JsonConverter<double?>
    {
        private double _defaultValue;

        public _LinearGradientAngleOptionConverter(bool strictMode, double defaultValue) : base(strictMode)
        {
            _defaultValue = defaultValue;
        }

        public override double? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            switch (json)
            {
                case var _ when _JsonElementUtility._isNull(json):
                    return this._defaultValue;
            }

            // The side-or-corner check runs before the numeric one, so a value accepted as an enum
            // member never reaches _toAngle.
            var value = _AnyTypeExtension._toEnumValueOrNull(json, typeof(GradientSideOrCorner));
            if (value.HasValue)
            {
                return _toAngleFromGradientSideOrCorner(_NativeExtension._enumValueToEnum<GradientSideOrCorner>(value.Value, typeof(GradientSideOrCorner)));
            }

            var angle = this._toAngle(json);
            if (Functions.isNaN(angle))
            {
                _processError(json, ErrorCode.UnexpectedValue);

                return this._defaultValue;
            }

            return angle;
        }

        /// <summary>
        /// Angles run clockwise from the top: ToRight 90, ToBottom 180, ToLeft 270. Corners sit
        /// halfway between their sides, for example ToRightTop 45 and ToLeftTop 315. ToTop gives
        /// 360 rather than 0, and any unlisted value gives 0.
        /// </summary>
        public static double _toAngleFromGradientSideOrCorner(GradientSideOrCorner value)
        {
            switch(value)
            {
                case GradientSideOrCorner.ToLeft: return 270;
                case GradientSideOrCorner.ToRight: return 90;
                case GradientSideOrCorner.ToTop: return 360;
                case GradientSideOrCorner.ToBottom: return 180;
                case GradientSideOrCorner.ToLeftBottom: return 225;
                case GradientSideOrCorner.ToLeftTop: return 315;
                case GradientSideOrCorner.ToRightBottom: return 135;
                case GradientSideOrCorner.ToRightTop: return 45;
                default: return 0;
            }
        }

        private double _toAngle(JsonElement a)
        {
            switch (a)
            {
                case var _ when _JsonElementUtility._isNumber(a):
                    return _JsonElementUtility._getAsDouble(a);
                case var _ when _JsonElementUtility._isString(a):
                    return Functions.parseFloat(_JsonElementUtility._getAsString(a));
            }

            return double.NaN;
        }
    }
}

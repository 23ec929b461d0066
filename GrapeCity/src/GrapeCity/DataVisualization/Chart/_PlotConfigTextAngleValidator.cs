/*
 * Turns a text rotation angle into an equivalent angle in the range (-90, 90]. Null returns null,
 * and NaN is reported and returns null. Any other value is first wrapped by whole turns into
 * [-180, 180]. A half turn is then added or removed, because an angle and that angle plus 180
 * describe the same line.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTextAngleValidator : _BaseValidator<double?>
    {
        public _PlotConfigTextAngleValidator(bool strictMode = true)
            : base(strictMode)
        {
        }

        public override double? validate(double? value, string propName, object instance)
        {
            if (!value.HasValue)
            {
                return null;
            }
            if (Functions.isNaN(value))
            {
                _processError(value, ErrorCode.LegalNumberValueRequired, value);
                return null;
            }
            // After wrapping, [-180, -90] moves to [0, 90] and (90, 180] moves to (-90, 0]. For
            // example, 135 becomes -45, and -90 becomes 90.
            double valueOrDefault = getNormalizedAngleValue(value.Value);
            if (valueOrDefault <= -90.0)
            {
                valueOrDefault += 180.0;
            }
            if (valueOrDefault > 90.0)
            {
                valueOrDefault -= 180.0;
            }
            return valueOrDefault;
        }

        /// <summary>
        /// Adds or removes 360 until the angle is within [-180, 180]. For example, 400 becomes 40,
        /// and -540 becomes -180.
        /// </summary>
        private double getNormalizedAngleValue(double angle)
        {
            while (angle < -180.0 || angle > 180.0)
            {
                if (angle < -180.0)
                {
                    angle += 360.0;
                }
                if (angle > 180.0)
                {
                    angle -= 360.0;
                }
            }
            return angle;
        }
    }
}

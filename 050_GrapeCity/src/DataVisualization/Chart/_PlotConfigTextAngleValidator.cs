/*
 * Normalizes a text rotation angle in degrees into the range (-90, 90]. Null returns null, and NaN
 * returns null after an error is reported.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PlotConfigTextAngleValidator : _BaseValidator<double?>
    {
        public _PlotConfigTextAngleValidator(bool strictMode = true) : base(strictMode) { }

        public override double? validate(double? value, string propName, dynamic instance)
        {
            if (value == null)
            {
                return null;
            }
            if (Functions.isNaN(value))
            {
                this._processError(value, ErrorCode.LegalNumberValueRequired, value);
                return null;
            }

            // Whole turns are removed first so the angle lies in [-180, 180], and then one half
            // turn folds it into (-90, 90]. For example, 270 becomes -90 and is then raised to 90,
            // while 135 becomes -45.
            var tmp = this.NormalizeAngle(value.Value);
            if (tmp > 90)
            {
                tmp -= 180;
            }
            else if (tmp <= -90)
            {
                tmp += 180;
            }
            return tmp;
        }

        private double NormalizeAngle(double angle)
        {
            while (angle < -180)
            {
                angle += 360;
            }
            while (angle > 180)
            {
                angle -= 360;
            }
            return angle;
        }
    }
}

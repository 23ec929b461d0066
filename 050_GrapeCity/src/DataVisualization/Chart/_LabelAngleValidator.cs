/*
 * Clamps each label angle into the range -90 to 90. The caller's list is changed in place and
 * returned, so 120 becomes 90 and -135 becomes -90. Null entries are left untouched, and a null
 * list becomes a new empty list.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LabelAngleValidator : _BaseValidator<List<double?>>
    {
        public _LabelAngleValidator(bool strictMode = true) : base(strictMode)
        {
        }

        public override List<double?> validate(List<double?> value, string propName, object instance)
        {
            if (value == null) return new List<double?>();
            for (var i = 0; i < value.Count; i++)
            {
                var v = value[i];
                if (v == null)
                {
                    continue;
                }
                if (v > 90)
                {
                    value[i] = 90;
                    continue;

                }
                if (v < -90)
                {
                    value[i] = -90;
                    continue;
                }
            }
            return value;
        }
    }
}

/*
 * Clamps each label angle in a list into the range -90 to 90 and leaves null entries untouched. A
 * null list becomes a new empty list.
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
            if (value == null)
                return new List<double?>();
            int i = 0;
            // Entries are overwritten in the list that was passed in, so [120, null, -100] becomes
            // [90, null, -90] with no error reported.
            for (i = 0; i < value.Count; i++)
            {
                var item = value[i];
                if (item != null)
                {
                    if (item < -90)
                    {
                        value[i] = -90;
                    }
                    else if (item > 90)
                    {
                        value[i] = 90;
                    }
                }
            }
            return value;
        }
    }
}

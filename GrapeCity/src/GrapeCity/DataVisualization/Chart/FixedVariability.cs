/*
 * Builds one variability entry for each input value, passing the same fixed offset twice with each
 * usable value, so every entry uses one constant that does not depend on the data. The offset
 * starts at 0.1 and can be raised or lowered through the setter.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class FixedVariability : IVariabilityCalculator
    {
        private double __offset = 0.1;

        public FixedVariability()
        {
        }

        public double? offset 
        {
            set
            {
                // Assigning null keeps the current offset instead of resetting it.
                if (value == null)
                {
                    return;
                }

                // Zero is accepted and only negative values throw, so assigning -0.5 raises
                // OptionError carrying that value.
                if (value.Value < 0)
                {
                    throw new OptionError(ErrorCode.UnexpectedNegativeValue, value);
                }

                this.__offset = value.Value;
            }
        }

        /// <summary>
        /// Returns false, and the replace-join attachment agent rejects every object when its
        /// calculator returns false.
        /// </summary>
        public bool _replaceJoin()
        {
            return false;
        }

        public System.Collections.Generic.List<IVariability> _calculate(System.Collections.Generic.List<double?> values)
        {
            // Both null and empty input return null rather than an empty list, so callers must
            // handle null.
            if (values == null) return null;
            if (values.Count <= 0) return null;

            var result = default(System.Collections.Generic.List<IVariability>);
            result = new System.Collections.Generic.List<IVariability>();

            foreach (var value in values)
            {
                // Missing and NaN entries still get an illegal placeholder, which keeps output
                // positions aligned with input: [1, null, 3] yields three entries with the middle
                // one illegal.
                if (!value.HasValue)
                {
                    result.push(Variability._illegal());

                    continue;
                }

                if (TypeScript.Functions.isNaN(value))
                {
                    result.push(Variability._illegal());

                    continue;
                }

                result.push(Variability._from(this.__offset, this.__offset, value.Value));
            }

            return result;
        }
    }
}

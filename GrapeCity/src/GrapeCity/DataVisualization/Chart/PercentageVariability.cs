/*
 * Turns each input value into a variability whose two amounts are a fixed fraction of that value.
 * The fraction is 0.05 unless percent sets another. Missing or NaN entries get an illegal marker,
 * so the output lines up with the input position by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class PercentageVariability : IVariabilityCalculator
    {
        private double _percentage;

        public PercentageVariability() {
            this._percentage = 0.05;
        }

        public bool _replaceJoin() {
            return false;
        }

        public double? percent
        {
            set
            {
                // Negative fractions are rejected, while null leaves the current fraction
                // unchanged.
                if (value.HasValue && value < 0)
                    throw new AssertError(ErrorCode.UnexpectedNegativeValue, value);
                if (value.HasValue)
                {
                    this._percentage = value.Value;
                }
            }
        }

        public List<IVariability> _calculate(List<double?> values) {
            if (values == null || values.Count <= 0)
                return null;

            List<IVariability> composeds = new List<IVariability>();

            foreach (double? value in values)
            {
                if (!value.HasValue || Functions.isNaN(value))
                {
                    ArrayExtension.push(composeds, Variability._illegal());
                    continue;
                }
                // With the default 0.05, a value of 200 gives a delta of 10, and a negative value
                // gives a negative delta.
                double delta = value.Value * this._percentage;
                ArrayExtension.push(composeds, Variability._from(delta, delta, value.Value));
            }
            return composeds;
        }
    }
}

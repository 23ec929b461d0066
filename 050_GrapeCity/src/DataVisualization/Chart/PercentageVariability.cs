/*
 * Builds error-bar variabilities for a series by taking a fixed fraction of each value and using
 * it as both extents. The fraction starts at 0.05 and can be changed through the percent setter
 * before _calculate runs. _replaceJoin reports false.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.TypeScript;

    /// <summary>
    /// The error bar extends the data point by a percentage of the data point.
    /// </summary>
    public class PercentageVariability : IVariabilityCalculator
    {
        private double _percent;

        public PercentageVariability()
        {
            this._percent = 0.05; // NOTE: 5%
        }

        public bool _replaceJoin()
        {
            return false;
        }

        public double? percent
        {
            set
            {
                // Assigning null leaves the current fraction unchanged, and a negative fraction
                // throws.
                if (value == null)
                    return;

                if (value < 0)
                    /*ts*/throw new AssertError(ErrorCode.UnexpectedNegativeValue, value)/*te*/;

                this._percent = (double)value;
            }
        }

        public List<IVariability> _calculate(List<double?> values)
        {
            if (values == null || values.Count <= 0) return null;

            var variabilities/*tsType:List<IVariability>*/ = new List<IVariability>();
            foreach (var upper in values)
            {
                // A null or NaN entry still gets an illegal placeholder, so the output stays
                // index-aligned with the input.
                if ((/*ts*/Functions.isNaN(upper)) || (upper == null))
                {
                    variabilities.push(Variability._illegal());
                    continue;
                }

                // For a value of 200 at the default fraction, delta is 10, which is passed as both
                // extents along with 200.
                var delta = upper.Value * this._percent; // NOTE: suppose lower is equal to 0

                variabilities.push(Variability._from(delta, delta, upper.Value));
            }

            return variabilities;
        }
    }
}
